/*
 * Binds received private messages to list rows. The adapter reads the app language and the
 * localized "from" label once and passes them to each ViewHolder it creates. For each message it
 * copies the read status, subject, sender and date onto that holder. Row ids come from message ids
 * rather than positions.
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
	public class ReceivedMessagesAdapter : BaseListViewAdapter<PrivateMessage, ReceivedMessagesAdapter.ViewHolder>
	{
		private readonly string _lng;
		private readonly string _from;

		/// <summary>
		/// The language and label are fetched once here, so every holder made by GenerateHolder
		/// shares the same values instead of looking them up per row.
		/// </summary>
		public ReceivedMessagesAdapter(Context context, ObservableCollection<PrivateMessage> items, int itemLayoutId, ListView listView) : base(context, items, itemLayoutId, listView)
		{
			_lng = new AppSettingsManager(context).ApplicationLanguage;
			_from = context.Resources.GetString(Resource.String.from);
		}

		protected override ViewHolder GenerateHolder(View view)
		{
			return new ViewHolder(view, _lng, _from);
		}

		public override long GetItemId(int position)
		{
			// Returns the message's MessageId, so a message with MessageId 42 shown at position 0
			// reports id 42; position must be a valid index into _items.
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
			private readonly string _from;

			private readonly TextView _subjectTextView;
			private readonly TextView _authorTextView;
			private readonly TextView _dateTextView;

			public ViewHolder(View view, string lng, string from) : base(view)
			{
				_lng = lng;
				_from = from;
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
				// Puts the label and one space before the sender: a label of "From" and a name of
				// "user1" give "From user1".
				_authorTextView.Text = string.Format("{0} {1}", _from, messageUserName);
			}

			public void SetPubDate(DateTime messageDate)
			{
				_dateTextView.Text = messageDate.ToLongString(_lng);
			}

			public void SetReadStatus(bool isRead)
			{
				// Only the subject text changes color: read messages get Constants.ReadColor and
				// unread ones Constants.UnreadColor.
				_subjectTextView.SetTextColor(isRead ? Constants.ReadColor : Constants.UnreadColor);
			}
		}
	}
}
