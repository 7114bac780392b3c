/*
 * Hosts three main pages (sites list, favorites and catalog) in a swipeable pager that stays in
 * step with action-bar tabs and three image buttons. OnCreate builds titles, fragments and buttons
 * in the same index order, 0, 1 and 2. Swipes, tab picks and button clicks all end by changing the
 * pager page. The pager's page-selected handler then repaints the buttons, selects the matching
 * tab and sends an analytics view. Before a page or tab change, and on back, each fragment
 * implementing IBackPressedHandler gets OnBackPressed. OnCreate also schedules a repeating
 * background alarm once, using an interval read from a stored preference.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using ActionBar = Android.Support.V7.App.ActionBar;
using Fragment = Android.Support.V4.App.Fragment;
using Android.Widget;
using MySites.Android.CustomControls;
using MySites.Android.Fragments;
using MySites.Android.Services;
using MySites.Core;
using Android.Preferences;

namespace MySites.Android.Views
{
    /// <summary>
    /// SingleTask keeps one instance in its task. Declaring orientation and screen size as handled
    /// changes means rotation does not recreate the activity, so the pager and its fragments
    /// survive it.
    /// </summary>
    [Activity( LaunchMode = LaunchMode.SingleTask, Icon = "@drawable/launcher_icon", Theme = "@style/TabsTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Sensor )]
    public class MainActivity
        : BaseActivity, ActionBar.ITabListener
    {
        private ImageButton _catalogListBtn;
        private ImageButton _favoritesBtn;
        private ImageButton _sitesListBtn;

        /// <summary>
        /// Single source of the current page: buttons and tabs only set its current item, and its
        /// PageSelected event updates everything else.
        /// </summary>
        private CustomViewPager _viewPager;
        private List<string> _pageTitles;
        private List<Fragment> _fragments;

        public override void OnConfigurationChanged( Configuration newConfig )
        {
            base.OnConfigurationChanged( newConfig );
        }

        protected override void OnCreate( Bundle bundle )
        {
            base.OnCreate( bundle );

            this.SupportActionBar.SetHomeButtonEnabled( false );

            SetContentView( Resource.Layout.MainPage );

            _sitesListBtn = FindViewById<ImageButton>( Resource.Id.sites_list_btn );
            _favoritesBtn = FindViewById<ImageButton>( Resource.Id.favorites_btn );
            _catalogListBtn = FindViewById<ImageButton>( Resource.Id.catalog_btn );

            _favoritesBtn.SetImageResource( Resource.Drawable.favorites_page_btn );
            // The starting images mark page 0 as selected, because the pager starts on page 0
            // before any PageSelected event has fired.
            _sitesListBtn.SetImageResource( Resource.Drawable.sites_list_page_btn_selected );
            _catalogListBtn.SetImageResource( Resource.Drawable.catalog_page_btn );

            _pageTitles = new List<string>
            {
                Resources.GetString( Resource.String.SitesListTabTitle ),
                Resources.GetString( Resource.String.FavoriteSitesListTabTitle ),
                Resources.GetString( Resource.String.CatalogListTabTitle )
            };

            // Order must match _pageTitles and the button indices 0, 1 and 2, because tab
            // positions and pager positions are used interchangeably.
            _fragments = new List<Fragment>
            {
                new SitesListFragment(),
                new FavoritesListFragment(),
                new CatalogListFragment()
            };

            var pageAdapter = new SectionsPagerAdapter( this.SupportFragmentManager, _fragments );
            _viewPager = FindViewById<CustomViewPager>( Resource.Id.pager );
            _viewPager.SetScrollDurationFactor( 1.5 );
            // With three pages, a limit of 3 keeps every page's fragment alive while swiping.
            _viewPager.OffscreenPageLimit = 3;
            _viewPager.Adapter = pageAdapter;
            _viewPager.PageSelected += ViewPagerOnPageSelected;


            // One tab is added per title, in list order, so tab N equals pager page N. Each tab
            // reports to this activity's ITabListener methods.
            SupportActionBar.NavigationMode = (int)ActionBarNavigationMode.Tabs;
            foreach( var pageTitle in _pageTitles )
            {
                SupportActionBar.AddTab( SupportActionBar.NewTab().SetText( pageTitle ).SetTabListener( this ) );
            }

            _sitesListBtn.Click += ( sender, args ) =>
            {
                // Smooth scroll; the PageSelected event that follows, not this handler, updates
                // the images, the tab and analytics.
                _viewPager.SetCurrentItem( 0, true );
            };

            _favoritesBtn.Click += ( sender, args ) =>
            {
                _viewPager.SetCurrentItem( 1, true );
            };

            _catalogListBtn.Click += ( sender, args ) =>
            {
                _viewPager.SetCurrentItem( 2, true );
            };

            RegisterUpdater();

            // The starting page needs its analytics view sent here, because the pager does not
            // raise PageSelected for its initial page.
            using( var analytics = new Analytics( this ) )
            {
                analytics.SendView( "Список сайтов" );
            }
        }

        /// <summary>
        /// Schedules the AlarmReceiver broadcast only when no matching PendingIntent exists yet, so
        /// later launches leave an existing schedule alone.
        /// </summary>
        private void RegisterUpdater()
        {
            var alarmIntent = new Intent( this, typeof (AlarmReceiver) );
            // NoCreate returns null instead of creating an intent when none matches. Request code
            // 0 and this intent must stay the same, or this check will not find the earlier one.
            var isRegistered = PendingIntent.GetBroadcast( this, 0, alarmIntent, PendingIntentFlags.NoCreate ) != null;

            if( !isRegistered )
            {
                var pendingIntent = PendingIntent.GetBroadcast( this, 0, alarmIntent, PendingIntentFlags.CancelCurrent );

                // The interval in minutes is stored as a string, default "30", and parsed with the
                // invariant culture. A non-numeric value makes Convert.ToInt32 throw.
                var minutes = System.Convert.ToInt32( PreferenceManager.GetDefaultSharedPreferences(this).GetString( "sync_network", "30" ), NumberFormatInfo.InvariantInfo );

                var alarmManager = (AlarmManager)GetSystemService( Context.AlarmService );

                // Clears any alarm already set for an equal intent before scheduling.
                alarmManager.Cancel( pendingIntent );
                // A value of -1 leaves the alarm unscheduled.
                if( minutes != -1 )
                {
                    // Uses the elapsed-time clock with wakeup: the first broadcast comes about 60
                    // s from now, then every minutes*60*1000 ms. For example, 30 gives 1,800,000
                    // ms. Inexact timing lets the system batch the alarm.
                    alarmManager.SetInexactRepeating(AlarmType.ElapsedRealtimeWakeup, SystemClock.ElapsedRealtime() + 60000,
                                                      minutes * 60 * 1000, pendingIntent);
                }
            }
        }


        /// <summary>
        /// Every fragment implementing IBackPressedHandler reacts first, then the normal back
        /// handling always runs. OfType also skips null entries in the fragment list.
        /// </summary>
        public override void OnBackPressed()
        {
            var childFragmnentsToBackPressedNotify = SupportFragmentManager.Fragments.OfType<IBackPressedHandler>();

            foreach( var childFragment in childFragmnentsToBackPressedNotify )
            {
                childFragment.OnBackPressed();
            }

            base.OnBackPressed();
        }

        /// <summary>
        /// Runs for swipes, button clicks and tab picks alike, since all of them change the pager.
        /// Each IBackPressedHandler fragment gets OnBackPressed, and one back-stack entry, if any,
        /// is popped immediately before the tab and images change.
        /// </summary>
        private void ViewPagerOnPageSelected( object sender, ViewPager.PageSelectedEventArgs pageSelectedEventArgs )
        {
            var childFragmnentsToBackPressedNotify = SupportFragmentManager.Fragments.OfType<IBackPressedHandler>();

            foreach( var childFragment in childFragmnentsToBackPressedNotify )
            {
                childFragment.OnBackPressed();
            }

            SupportFragmentManager.PopBackStackImmediate();

            // The tab follows the page, so that its tab can bring the previous page back.
            SupportActionBar.SetSelectedNavigationItem( pageSelectedEventArgs.Position );

            // In each case exactly one button shows its selected image; positions outside 0 to 2
            // change nothing.
            switch( pageSelectedEventArgs.Position )
            {
                case 0:
                    _favoritesBtn.SetImageResource( Resource.Drawable.favorites_page_btn );
                    _sitesListBtn.SetImageResource( Resource.Drawable.sites_list_page_btn_selected );
                    _catalogListBtn.SetImageResource( Resource.Drawable.catalog_page_btn );

                    using( var analytics = new Analytics( this ) )
                    {
                        analytics.SendView( "Список сайтов" );
                    }
                    break;
                case 1:
                    _favoritesBtn.SetImageResource( Resource.Drawable.favorites_page_btn_selected );
                    _sitesListBtn.SetImageResource( Resource.Drawable.sites_list_page_btn );
                    _catalogListBtn.SetImageResource( Resource.Drawable.catalog_page_btn );

                    using( var analytics = new Analytics( this ) )
                    {
                        analytics.SendView( "Избранное" );
                    }
                    break;
                case 2:
                    _favoritesBtn.SetImageResource( Resource.Drawable.favorites_page_btn );
                    _sitesListBtn.SetImageResource( Resource.Drawable.sites_list_page_btn );
                    _catalogListBtn.SetImageResource( Resource.Drawable.catalog_page_btn_selected );

                    using( var analytics = new Analytics( this ) )
                    {
                        analytics.SendView( "Каталог сайтов" );
                    }
                    break;
            }
        }

        public void OnTabReselected( ActionBar.Tab tab, global::Android.Support.V4.App.FragmentTransaction ft )
        {
        }

        /// <summary>
        /// Runs when the selected tab changes, including through SetSelectedNavigationItem in the
        /// page handler. It does the same fragment notification and pop, then moves the pager.
        /// </summary>
        public void OnTabSelected( ActionBar.Tab tab, global::Android.Support.V4.App.FragmentTransaction ft )
        {
            var childFragmnentsToBackPressedNotify = SupportFragmentManager.Fragments.OfType<IBackPressedHandler>();

            foreach (var childFragment in childFragmnentsToBackPressedNotify)
            {
                childFragment.OnBackPressed();
            }

            SupportFragmentManager.PopBackStackImmediate();
            
            // Tab position equals page index because the tabs were added in _pageTitles order,
            // which is also the fragment order.
            _viewPager.CurrentItem = tab.Position;       
        }

        public void OnTabUnselected( ActionBar.Tab tab, global::Android.Support.V4.App.FragmentTransaction ft )
        {}
    }
}
