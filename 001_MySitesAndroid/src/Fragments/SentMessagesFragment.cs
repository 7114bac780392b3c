/*
 * Shows the sent-messages list of a PrivateMessagesListViewModel passed in through the constructor
 * and wires up its interactions. OnCreateView inflates the layout and links pull-to-refresh to
 * RefreshMessagesListCommand. It mirrors the model's IsLoading into the refresh spinner and
 * attaches a SentMessagesAdapter over SentMessages, redrawing the list when HasSentMessages
 * changes. It also sets up delete through the context menu and navigation on tap. OnDestroyView
 * releases both subscriptions and detaches the adapter.
 */
using Android.OS;
using MySites.Android.ViewModels;
using System;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using System.Reactive.Linq;
using MySites.Android.CustomControls;
using MySites.Android.Services;
using MySites.Android.Views;
using MySites.Core.Entities;

namespace MySites.Android.Fragments
{
	public class SentMessagesFragment : BaseFragment
	{
		private readonly PrivateMessagesListViewModel _model;
		private ListView _listView;
		private IDisposable _hasSentMessagesListener;
		private SentMessagesAdapter _adapter;
		private SwipeRefreshLayout _swipeRefreshLayout;
		private IDisposable _loadingObserver;

		public SentMessagesFragment(PrivateMessagesListViewModel privateMessagesListModel) 
		{
			_model = privateMessagesListModel;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			var view = inflater.Inflate(Resource.Layout.MessagesListFragment, null);
			_listView = view.FindViewById<ListView>(global::Android.Resource.Id.List);
			_swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRelativeLayout);
			_swipeRefreshLayout.SetColorScheme(Resource.Color.primary, Resource.Color.primaryDark, Resource.Color.primary, Resource.Color.primaryDark);
			_swipeRefreshLayout.SetOnRefreshListener(new SwipeRefreshListener(
				() =>
				{
					// When the command cannot run, no refresh starts, so the spinner that the
					// swipe turned on is switched off here directly.
					if (_model.RefreshMessagesListCommand.CanExecute(null))
					{
						_model.RefreshMessagesListCommand.Execute(null);
					}
					else
					{
						_swipeRefreshLayout.Refreshing = false;
					}
				}));

			// SynchronizationContext.Current is captured on the thread running OnCreateView, so
			// IsLoading changes raised on other threads reach the spinner back on that thread.
			_loadingObserver = _model.OnPropertyChanges(x => x.IsLoading)
					.ObserveOn(System.Threading.SynchronizationContext.Current)
					.Subscribe(x => _swipeRefreshLayout.Refreshing = x);
			try
			{
				_adapter = new SentMessagesAdapter(Activity, _model.SentMessages, Resource.Layout.SentMessageListLayoutItem, _listView);
				_listView.Adapter = _adapter;
				// Drops any earlier subscription so that recreating the view does not leave a
				// second listener calling NotifyDataSetChanged.
				_hasSentMessagesListener?.Dispose();
				_hasSentMessagesListener = _model.OnPropertyChanges(x => x.HasSentMessages)
							.ObserveOn(System.Threading.SynchronizationContext.Current)
							.Subscribe(x => _adapter.NotifyDataSetChanged());
				RegisterContextMenuForView(_listView, Resource.Menu.AllReceivedMessagesContextMenu);
				RegisterCommandForMenuItem(Resource.Id.deleteMessageMenuItem, _model.DeleteMessageCommand);
				_listView.ItemClick += ListViewOnItemClick;
			}
			catch (Exception ex)
			{
				// If building or wiring the adapter throws, the exception is sent to analytics
				// along with a note of which inputs were null and the item count. The view is
				// still returned, without a working adapter.
				using (var analytics = new Analytics(global::Android.App.Application.Context))
				{
					analytics.SendException(ex, false, "adapter");
					var description = $@"Activity is null = {Activity == null}\n
                           Viewmodel is null = {_model == null}\n
                           Items is null = {_model?.SentMessages == null}\n
                           Listview is null = {_listView == null}\n
                           Items count = {_model?.SentMessages?.Count}";
					analytics.SendEvent("error", "SentMessagesAdapter creation fail", description);
				}
			}
			return view;
		}

		private void ListViewOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
		{
			// The click position indexes SentMessages directly, and the host activity must derive
			// from BaseActivity or the cast throws.
			var privateMessage = _model.SentMessages[itemClickEventArgs.Position];
			((BaseActivity)Activity).NavigateTo(typeof(SentMessageView), privateMessage);
		}

		public override void OnDestroyView()
		{
			// Subscriptions are disposed first so that no IsLoading or HasSentMessages change
			// reaches the spinner or adapter of a destroyed view. The adapter is then detached
			// from the list and given a null source.
			_loadingObserver?.Dispose();
			_hasSentMessagesListener?.Dispose();
			if (_listView != null)
			{
				_listView.Adapter = null;
			}
			_adapter?.SetSource(null);
			base.OnDestroyView();
		}
	}
}
