/*
 * Shows the received private messages held by a view model passed in through the constructor.
 * OnCreateView builds the list and wires pull-to-refresh to RefreshMessagesListCommand. It then
 * creates the adapter over ReceivedMessages and subscribes to HasReceivedMessages and IsLoading on
 * the UI context. Context-menu items are bound to the model's read-state and delete commands.
 * OnDestroyView disposes the subscriptions and detaches the adapter, so the model is not tied to a
 * destroyed view.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MySites.Android.Adapters;
using MySites.Android.CustomControls;
using MySites.Android.Services;
using MySites.Android.ViewModels;
using MySites.Android.Views;
using MySites.Core.Entities;
using Analytics = MySites.Android.Services.Analytics;

namespace MySites.Android.Fragments
{
    public class ReceivedMessagesFragment : BaseFragment
    {
        readonly PrivateMessagesListViewModel _model;
        private ListView _listView;
        private ReceivedMessagesAdapter _adapter;
        private IDisposable _hasReceivedMessagesListener;
        private global::Android.Support.V4.Widget.SwipeRefreshLayout _swipeRefreshLayout;
        private IDisposable _loadingObserver;

        public ReceivedMessagesFragment(PrivateMessagesListViewModel privateMessagesListModel)
        {
            _model = privateMessagesListModel;
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.list, null);
            _listView = view.FindViewById<ListView>(global::Android.Resource.Id.List);
            _swipeRefreshLayout = view.FindViewById<global::Android.Support.V4.Widget.SwipeRefreshLayout>(Resource.Id.swipe_container);
            _swipeRefreshLayout.SetColorScheme(Resource.Color.CandyPink, Resource.Color.PaleVioletRed, Resource.Color.CandyPink, Resource.Color.PaleVioletRed);

            // If the command cannot run, the spinner is turned off at once because no refresh
            // starts. Otherwise the IsLoading subscription drives it.
            _swipeRefreshLayout.SetOnRefreshListener(new SwipeRefreshListener(() =>
            {
                if (_model.RefreshMessagesListCommand.CanExecute(null))
                {
                    _model.RefreshMessagesListCommand.Execute(null);
                }
                else
                {
                    _swipeRefreshLayout.Refreshing = false;
                }
            }));
            
            try
            {
                _adapter = new ReceivedMessagesAdapter(Activity, _model.ReceivedMessages,
                    Resource.Layout.messageListItem, _listView);
                _listView.Adapter = _adapter;
                // Drops any listener left from an earlier view before subscribing again.
                _hasReceivedMessagesListener?.Dispose();
                // Any change of HasReceivedMessages redraws the rows on the UI thread.
                _hasReceivedMessagesListener = _model.OnPropertyChanges(x => x.HasReceivedMessages)
                    .ObserveOn(SynchronizationContext.Current).
                    Subscribe(x => { _adapter.NotifyDataSetChanged(); });

                // The spinner mirrors IsLoading, so loads started from elsewhere also show it.
                _loadingObserver = _model.OnPropertyChanges(x => x.IsLoading).ObserveOn(SynchronizationContext.Current)
                    .Subscribe(x =>
                    {
                        _swipeRefreshLayout.Refreshing = x;
                    });
                
                

                RegisterContextMenuForView(_listView, Resource.Menu.FeedItem);
                // The menu title is worked out per message, and the selected object is cast to
                // PrivateMessage for that.
                RegisterCommandForMenuItem(Resource.Id.ShareListItem,_model.ReadStateChangeCommand,msg=>_model.GetReadStateMenuTitle((PrivateMessage)msg));
                RegisterCommandForMenuItem(Resource.Id.RemoveItem,_model.DeleteMessageCommand);

                _listView.ItemClick += ListViewOnItemClick;
            }
            catch (Exception e)
            {
                using (var analytics = new Analytics(global::Android.App.Application.Context))
                {
                    analytics.SendException(e,false,"adapter");
                    var text = $@"Activity is null = {Activity == null}\n
                           Viewmodel is null = {_model == null}\n
                           Items is null = {_model?.ReceivedMessages ==null}\n
                           Listview is null = {_listView == null}\n
                           Items count = {_model?.ReceivedMessages?.Count}";
                    analytics.SendEvent("error","ReceivedMessagesAdapter creation fail",text);
                }
            }
            return view;
        }

        private void ListViewOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            // The clicked position indexes ReceivedMessages, and the message is handed to the
            // message view.
            var item = _model.ReceivedMessages[itemClickEventArgs.Position];
            ((BaseActivity)Activity).NavigateTo(typeof(ReceivedMessageView), item);
        }
        
        public override void OnDestroyView()
        {
            _loadingObserver?.Dispose();
            _hasReceivedMessagesListener?.Dispose();
            // The adapter is detached from the list and given a null source before the view goes
            // away.
            if (_listView != null) _listView.Adapter = null;
            _adapter?.SetSource(null);
            base.OnDestroyView();
            
        }
    }
}
