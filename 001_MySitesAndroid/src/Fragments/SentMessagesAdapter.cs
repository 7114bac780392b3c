/*
 * Binds sent private messages to list rows in the same way as the received-messages adapter,
 * except that the label before the user name is the localized "to" string. The app language and
 * label are read once in the constructor and handed to each ViewHolder. For each message, the read
 * status, subject, user name and date are copied onto the holder, and MessageId serves as the row
 * id.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using MySites.Core.Entities;
using System.Collections.ObjectModel;
using MySites.Android.Utils;

namespace MySites.Android.Fragments
{
	public class SentMessagesAdapter : BaseListViewAdapter<PrivateMessage, SentMessagesAdapter.ViewHolder>
	{
		private readonly string _lng;
		private readonly string _to;

		public SentMessagesAdapter(Context context, ObservableCollection<PrivateMessage> items, int itemLayoutId, ListView listView) : base(context, items, itemLayoutId, listView)
		{
			_lng = new AppSettingsManager(context).ApplicationLanguage;
			_to = context.Resources.GetString(Resource.String.to);
		}

		protected override ViewHolder GenerateHolder(View view)
		{
			return new ViewHolder(view, _lng, _to);
		}

		public override long GetItemId(int position)
		{
			// Row ids are message ids, so each id stays tied to a message rather than to its
			// position in the list.
			return _items[position].MessageId;
		}

		public override void UpdateViewHolder(PrivateMessage item, ViewHolder viewHolder)
		{
			viewHolder.SetReadStatus(item.IsRead);
			viewHolder.SetSubject(item.Subject);
			viewHolder.SetAuthor(item.MessageUserName);
			viewHolder.SetPubDate(item.MessageDate);
		}

		public class ViewHolder : ListItemViewHolder
		{
			private readonly string _lng;
			private readonly string _to;

			private readonly TextView _subjectTextView;
			private readonly TextView _authorTextView;
			private readonly TextView _dateTextView;

			public ViewHolder(View view, string lng, string to) : base(view)
			{
				_lng = lng;
				_to = to;
				_subjectTextView = view.FindViewById<TextView>(Resource.Id.dialogIdTextView);
				_authorTextView = view.FindViewById<TextView>(Resource.Id.userNameTextView);
				_dateTextView = view.FindViewById<TextView>(Resource.Id.dateTextView);
			}

			public void SetSubject(string subject)
			{
				_subjectTextView.Text = subject;
			}

			public void SetAuthor(string messageUserName)
			{
				// With a label of "To" and a name of "user1" the text becomes "To user1"; a null
				// name leaves just the label and a trailing space.
				_authorTextView.Text = string.Format("{0} {1}", _to, messageUserName);
			}

			public void SetPubDate(DateTime messageDate)
			{
				// The date text comes from the ToLongString extension with the language captured
				// when the adapter was built, so a later language change shows only in adapters
				// created afterwards.
				_dateTextView.Text = messageDate.ToLongString(_lng);
			}

			public void SetReadStatus(bool isRead)
			{
				_subjectTextView.SetTextColor(isRead ? Constants.ReadColor : Constants.UnreadColor);
			}
		}
	}
}
