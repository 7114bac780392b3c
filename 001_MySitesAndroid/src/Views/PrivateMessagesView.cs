/*
 * Shows a site's private messages as two swipeable pages, received and sent, with matching
 * action-bar tabs. OnCreate reads the SiteEntity passed in navigation, creates one
 * PrivateMessagesListViewModel that both fragments share, and starts loading the list. Only after
 * loading completes, on the UI thread, does InitUi set the layout, menu commands, fragments, pager
 * and tabs. A nested page listener keeps the selected tab and analytics in step with swipes, while
 * tab picks move the pager.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using ActionBar = Android.Support.V7.App.ActionBar;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;
using Java.Lang;
using MySites.Android.CustomControls;
using MySites.Android.Fragments;
using MySites.Android.Services;
using MySites.Android.ViewModels;
using MySites.Core.Entities;

namespace MySites.Android.Views
{
    [ Activity( ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, Theme = "@style/PageWithBackButtonTheme" ) ]
    public class PrivateMessagesView : BaseActivity, ActionBar.ITabListener
    {
        private CustomViewPager _viewPager;
        private List<string> _pageTitles;
        private List<Fragment> _fragments;

        /// <summary>
        /// Owned by this activity through RegisterDisposable and passed to both fragments.
        /// </summary>
        private PrivateMessagesListViewModel _privateMessagesListModel;
        private IDisposable _loadingObserver;

        protected override void OnCreate( Bundle bundle )
        {
            base.OnCreate( bundle );

            SetOptionsMenu( Resource.Menu.PrivateMessagesOptions );

            var siteEntity = this.GetNavigationArgs<SiteEntity>();

            _pageTitles = new List<string>
            {
                Resources.GetString( Resource.String.ReceivedMessagesTabTitle ),
                Resources.GetString( Resource.String.SentMessagesTabTitle )
            };

            SetActionBarIcon( siteEntity.FaviconUrl );

            SetTitle( Resource.String.PrivateMessagesTitle );

            _privateMessagesListModel = new PrivateMessagesListViewModel( this, siteEntity );
            RegisterDisposable( _privateMessagesListModel );

            // Each change of IsLoading re-evaluates whether MarkAllAsRead can run. ObserveOn the
            // current synchronization context delivers the notification on the UI thread.
            _loadingObserver = _privateMessagesListModel.OnPropertyChanges( x => x.IsLoading )
                                   .ObserveOn( System.Threading.SynchronizationContext.Current )
                                   .Subscribe(
                                       x =>
                                       {
                                           _privateMessagesListModel.MarkAllAsReadCommand.RaiseCanExecuteChanged();
                                       }
                                   );

            RegisterDisposable( _loadingObserver );

            // InitEventListeners and InitUi run only after InitList's task ends, on the UI context
            // captured here. No continuation options are given, so this also runs if InitList
            // faulted. Until it runs, no content view is set.
            _privateMessagesListModel.InitList().ContinueWith( _ =>
            {
                _privateMessagesListModel.InitEventListeners();
                InitUi();
            }, TaskScheduler.FromCurrentSynchronizationContext() );
        }

        private void InitUi()
        {
            RegisterCommandForMenuItem( Resource.Id.RefreshMessagesList, _privateMessagesListModel.RefreshMessagesListCommand );
            RegisterCommandForMenuItem( Resource.Id.MarkAllAsRead, _privateMessagesListModel.MarkAllAsReadCommand );
            RegisterCommandForMenuItem( Resource.Id.ComposeNewMessage, _privateMessagesListModel.ComposeNewMessageCommand );

            // Packed ARGB value; it needs unchecked because, read as a signed int, it exceeds
            // int.MaxValue.
            var color = new Color( unchecked( ( int )0xFFE8E8E8 ) );
            SupportActionBar.SetBackgroundDrawable( new ColorDrawable( color ) );
            SupportActionBar.NavigationMode = ( int )ActionBarNavigationMode.Tabs;

            // The layout is set only now, after loading, so the FindViewById call for the pager
            // must come after this line.
            SetContentView( Resource.Layout.ReceivedSentMessagesPager );

            _fragments = new List<Fragment>
            {
                new ReceivedMessagesFragment(_privateMessagesListModel),
                new SentMessagesFragment(_privateMessagesListModel)
            };

            // Titles are passed in, so the adapter supplies upper-cased page titles.
            var pageAdapter = new SectionsPagerAdapter( this.SupportFragmentManager, _fragments, _pageTitles );
            _viewPager = FindViewById<CustomViewPager>( Resource.Id.pager );
            _viewPager.SetScrollDurationFactor( 1.5 );
            _viewPager.Adapter = pageAdapter;

            var pageChangeListener = new PageChangeListener( this );
            // Replaces any earlier page listener on this pager. The listener selects the tab and
            // sends analytics for swipes.
            _viewPager.SetOnPageChangeListener( pageChangeListener );

            // Tab N maps to page N because tabs follow _pageTitles order, which is the same order
            // as _fragments.
            foreach( var pageTitle in _pageTitles )
            {
                SupportActionBar.AddTab( SupportActionBar.NewTab().SetText( pageTitle ).SetTabListener( this ) );
            }

            // The received page is the starting page and the listener is not called for it, so its
            // view is sent here.
            using ( var analytics = new Analytics( this ) )
            {
                analytics.SendView( "Принятые личные сообщения" );
            }
        }

        public void OnTabReselected( ActionBar.Tab tab, FragmentTransaction ft )
        {
        }

        public void OnTabSelected( ActionBar.Tab tab, FragmentTransaction ft )
        {
            // Pops one back-stack entry, if any, before showing the chosen page.
            SupportFragmentManager.PopBackStackImmediate();

            _viewPager.CurrentItem = tab.Position;
        }

        public void OnTabUnselected( ActionBar.Tab tab, FragmentTransaction ft )
        {
        }

        /// <summary>
        /// Gets the activity through its constructor, because a C# nested class has no reference to
        /// an outer instance. Only positions 0 and 1 send analytics.
        /// </summary>
        private class PageChangeListener : ViewPager.SimpleOnPageChangeListener
        {
            private readonly BaseActivity _activity;

            public PageChangeListener( BaseActivity activity )
            {
                _activity = activity;
            }

            #region Overrides of SimpleOnPageChangeListener

            public override void OnPageSelected( int position )
            {
                _activity.SupportActionBar.SetSelectedNavigationItem( position );

                switch ( position )
                {
                    case 0:
                        {
                            using ( var analytics = new Analytics( _activity ) )
                            {
                                analytics.SendView( "Принятые личные сообщения" );
                            }
                        }
                        break;
                    case 1:
                        {
                            using ( var analytics = new Analytics( _activity ) )
                            {
                                analytics.SendView( "Отправленные личные сообщения" );
                            }
                        }
                        break;
                }
            }

            #endregion
        }
    }
}
