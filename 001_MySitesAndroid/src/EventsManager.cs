/*
 * Holds one synchronized Rx subject per kind of app event in a process-wide singleton. A sender
 * calls the matching Send method, which pushes the value with OnNext, first wrapping several
 * values into one args object. Subscribers reach the same subject through the read-only property
 * of the same name. The subjects are plain ones, so a subscriber sees only events sent after it
 * subscribed. This class never completes or faults them, so each subscription lasts until it is
 * disposed. The args classes at the end are immutable carriers filled once by their constructors.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using MySites.Android.Services;
using MySites.Core;
using MySites.Core.Api;
using MySites.Core.Entities;

namespace MySites.Android
{
    /// <summary>
    /// The app-wide event bus between screens, view models and the download manager. Each event
    /// may be sent from any thread; subscribers get it on the sending thread unless they use
    /// ObserveOn.
    /// </summary>
    public class EventsManager
    {
        /// <summary>
        /// Created during type initialisation, before Instance is first read, so every caller
        /// shares these subjects.
        /// </summary>
        private static readonly EventsManager _instance = new EventsManager();

        /// <summary>
        /// Each field is private and written only through its Send method; the initialisers run
        /// once, when the singleton is built.
        /// </summary>
        private readonly ISubject<FavoritedStatusChangedEventArgs> _favoritedStatusChanged = CreateSubject<FavoritedStatusChangedEventArgs>();
        private readonly ISubject<RssFeedItem> _rssItemReadStatusChanged = CreateSubject<RssFeedItem>();
        private readonly ISubject<PrivateMessage> _privateMessageReadStatusChanged = CreateSubject<PrivateMessage>();
        private readonly ISubject<RssFeedItem> _rssItemShown = CreateSubject<RssFeedItem>();
        private readonly ISubject<AppSettingsChangedEventArgs> _appSettingsChanged = CreateSubject<AppSettingsChangedEventArgs>();
        private readonly ISubject<ApiAuthFinishedEventArgs> _apiAuthFinished = CreateSubject<ApiAuthFinishedEventArgs>();
        private readonly ISubject<SiteEntity> _siteSettingsChanged = CreateSubject<SiteEntity>();
        private readonly ISubject<Uri> _newFeedUrlAdded = CreateSubject<Uri>();
        private readonly ISubject<string> _forumSettingsChanged = CreateSubject<string>();
        private readonly ISubject<SiteEntity> _newSiteAdded = CreateSubject<SiteEntity>();
        private readonly ISubject<ForumUnreadCountChangedEventArgs> _forumUnreadCountChanged = CreateSubject<ForumUnreadCountChangedEventArgs>();
        private readonly ISubject<PrivateMessage> _privateMessageSent = CreateSubject<PrivateMessage>();
        private readonly ISubject<DownloadTaskInfo> _entityDownloadStarted = CreateSubject<DownloadTaskInfo>();
        private readonly ISubject<DownloadTaskInfo> _entityDownloadFinished = CreateSubject<DownloadTaskInfo>();
        private readonly ISubject<RssFeedDownloadFinishedEventArgs> _rssFeedDownloadFinished = CreateSubject<RssFeedDownloadFinishedEventArgs>();

        /// <summary>
        /// Private so that Instance is the only way to reach the subjects; a second instance would
        /// have its own subjects that no existing subscriber hears.
        /// </summary>
        private EventsManager()
        {
        }

        public static EventsManager Instance => _instance;

        /// <summary>
        /// AsObservable hands out a wrapper that exposes only Subscribe, so a subscriber cannot
        /// push events itself; every read returns a new wrapper over the same subject.
        /// </summary>
        public IObservable<FavoritedStatusChangedEventArgs> FavoritedStatusChanged => _favoritedStatusChanged.AsObservable();

        public IObservable<RssFeedItem> RssItemReadStatusChanged => _rssItemReadStatusChanged.AsObservable();

        public IObservable<PrivateMessage> PrivateMessageReadStatusChanged => _privateMessageReadStatusChanged.AsObservable();

        /// <summary>
        /// An entry is shown on the single entry screen; lists scroll to it.
        /// </summary>
        public IObservable<RssFeedItem> RssItemShown => _rssItemShown.AsObservable();

        /// <summary>
        /// PropertyName is the AppSettingsManager property that changed, PropertyValue its new value.
        /// </summary>
        public IObservable<AppSettingsChangedEventArgs> AppSettingsChanged => _appSettingsChanged.AsObservable();

        public IObservable<ApiAuthFinishedEventArgs> ApiAuthFinished => _apiAuthFinished.AsObservable();

        public IObservable<SiteEntity> SiteSettingsChanged => _siteSettingsChanged.AsObservable();

        public IObservable<Uri> NewFeedUrlAdded => _newFeedUrlAdded.AsObservable();

        /// <summary>
        /// The host of the forum whose ignored sections changed.
        /// </summary>
        public IObservable<string> ForumSettingsChanged => _forumSettingsChanged.AsObservable();

        public IObservable<SiteEntity> NewSiteAdded => _newSiteAdded.AsObservable();

        /// <summary>
        /// A site's count of forum topics with new posts, after a forum download or after the topics
        /// were read.
        /// </summary>
        public IObservable<ForumUnreadCountChangedEventArgs> ForumUnreadCountChanged => _forumUnreadCountChanged.AsObservable();

        public IObservable<PrivateMessage> PrivateMessageSent => _privateMessageSent.AsObservable();

        /// <summary>
        /// DownloadNewEntriesManager began to download a site, a feed, a site's private messages or
        /// its forum count.
        /// </summary>
        public IObservable<DownloadTaskInfo> EntityDownloadStarted => _entityDownloadStarted.AsObservable();

        /// <summary>
        /// The download that EntityDownloadStarted announced has ended, successfully or not. A site
        /// ends after all its feeds, messages and forum count.
        /// </summary>
        public IObservable<DownloadTaskInfo> EntityDownloadFinished => _entityDownloadFinished.AsObservable();

        /// <summary>
        /// A feed download has ended; KeptEntriesIds holds every entry of the feed still stored.
        /// </summary>
        public IObservable<RssFeedDownloadFinishedEventArgs> RssFeedDownloadFinished => _rssFeedDownloadFinished.AsObservable();

        /// <summary>
        /// OnNext runs every current subscriber's handler synchronously on this thread before
        /// returning, so a slow handler delays the sender, and an exception thrown by a handler
        /// reaches the sender here.
        /// </summary>
        public void SendFavoritedStatusChanged(RssFeedItem changedRssItem, FavoritedItem favoritedItem)
        {
            // Both values travel in one object, so a subscriber gets the entry and its favourites
            // record together in a single event.
            _favoritedStatusChanged.OnNext(new FavoritedStatusChangedEventArgs(changedRssItem, favoritedItem));
        }

        /// <summary>
        /// Only the entry object is sent; subscribers read its IsRead to learn the new state, since
        /// no separate flag travels with it.
        /// </summary>
        public void SendRssItemReadStatusChanged(RssFeedItem item)
        {
            _rssItemReadStatusChanged.OnNext(item);
        }

        public void SendPrivateMessageReadStatusChanged(PrivateMessage message)
        {
            _privateMessageReadStatusChanged.OnNext(message);
        }

        public void SendRssItemShown(RssFeedItem item)
        {
            _rssItemShown.OnNext(item);
        }

        /// <summary>
        /// propertyValue is boxed into object; a subscriber casts it to the type of the setting
        /// named by propertyName, e.g. a bool setting arrives as a boxed bool.
        /// </summary>
        public void SendAppSettingsChanged(string propertyName, object propertyValue)
        {
            _appSettingsChanged.OnNext(new AppSettingsChangedEventArgs(propertyName, propertyValue));
        }

        public void SendApiAuthFinished(SiteEntity site, AccessTokenResponse accessTokenResponse)
        {
            _apiAuthFinished.OnNext(new ApiAuthFinishedEventArgs(site, accessTokenResponse));
        }

        public void SendSiteSettingsChanged(SiteEntity site)
        {
            _siteSettingsChanged.OnNext(site);
        }

        public void SendNewFeedUrlAdded(Uri feedUrl)
        {
            _newFeedUrlAdded.OnNext(feedUrl);
        }

        public void SendForumSettingsChanged(string host)
        {
            _forumSettingsChanged.OnNext(host);
        }

        public void SendNewSiteAdded(SiteEntity site)
        {
            _newSiteAdded.OnNext(site);
        }

        /// <summary>
        /// The count is passed separately from the site, so subscribers do not rely on the site
        /// object already holding it.
        /// </summary>
        public void SendForumUnreadCountChanged(SiteEntity site, int unreadCount)
        {
            _forumUnreadCountChanged.OnNext(new ForumUnreadCountChangedEventArgs(site, unreadCount));
        }

        public void SendPrivateMessageSent(PrivateMessage message)
        {
            _privateMessageSent.OnNext(message);
        }

        /// <summary>
        /// DownloadNewEntriesManager sends this from a thread-pool thread, so subscribers that
        /// update views must use ObserveOn, as GroupedNewsFeedModel does.
        /// </summary>
        public void SendEntityDownloadStarted(DownloadTaskInfo downloadTaskInfo)
        {
            _entityDownloadStarted.OnNext(downloadTaskInfo);
        }

        /// <summary>
        /// DownloadNewEntriesManager sends this from a finally block, so it follows every
        /// EntityDownloadStarted even when the download threw; starts minus finishes gives the
        /// downloads in flight.
        /// </summary>
        public void SendEntityDownloadFinished(DownloadTaskInfo downloadTaskInfo)
        {
            _entityDownloadFinished.OnNext(downloadTaskInfo);
        }

        /// <summary>
        /// DownloadNewEntriesManager fills the result's kept-entries set before calling this.
        /// </summary>
        public void SendRssFeedDownloadFinished(DownloadTaskInfo downloadTaskInfo, FeedDownloadResult feedDownloadResult)
        {
            _rssFeedDownloadFinished.OnNext(new RssFeedDownloadFinishedEventArgs(downloadTaskInfo, feedDownloadResult));
        }

        /// <summary>
        /// Senders on several threads are serialised, so each subscriber sees one event at a time.
        /// </summary>
        private static ISubject<T> CreateSubject<T>()
        {
            // Subject.Synchronize puts a lock around OnNext, so two threads sending to the same
            // subject wait for each other and handlers of one subject never overlap; different
            // subjects do not block each other.
            return Subject.Synchronize(new Subject<T>());
        }
    }

    /// <summary>
    /// Each args class below keeps its getter-only properties as the constructor received them,
    /// nulls included, with no checks.
    /// </summary>
    public class FavoritedStatusChangedEventArgs
    {
        public FavoritedStatusChangedEventArgs(RssFeedItem changedRssItem, FavoritedItem favoritedItem)
        {
            ChangedRssItem = changedRssItem;
            FavoritedItem = favoritedItem;
        }

        public RssFeedItem ChangedRssItem { get; }

        public FavoritedItem FavoritedItem { get; }
    }

    public class AppSettingsChangedEventArgs
    {
        public AppSettingsChangedEventArgs(string propertyName, object propertyValue)
        {
            PropertyName = propertyName;
            PropertyValue = propertyValue;
        }

        public string PropertyName { get; }

        public object PropertyValue { get; }
    }

    public class ApiAuthFinishedEventArgs
    {
        public ApiAuthFinishedEventArgs(SiteEntity site, AccessTokenResponse accessTokenResponse)
        {
            Site = site;
            AccessTokenResponse = accessTokenResponse;
        }

        public SiteEntity Site { get; }

        public AccessTokenResponse AccessTokenResponse { get; }
    }

    public class ForumUnreadCountChangedEventArgs
    {
        public ForumUnreadCountChangedEventArgs(SiteEntity site, int unreadCount)
        {
            Site = site;
            UnreadCount = unreadCount;
        }

        public SiteEntity Site { get; }

        public int UnreadCount { get; }
    }

    /// <summary>
    /// DownloadNewEntriesManager never sends a null FeedDownloadResult here: it substitutes an
    /// empty result after a failed download.
    /// </summary>
    public class RssFeedDownloadFinishedEventArgs
    {
        public RssFeedDownloadFinishedEventArgs(DownloadTaskInfo downloadTaskInfo, FeedDownloadResult feedDownloadResult)
        {
            DownloadTaskInfo = downloadTaskInfo;
            FeedDownloadResult = feedDownloadResult;
        }

        public DownloadTaskInfo DownloadTaskInfo { get; }

        public FeedDownloadResult FeedDownloadResult { get; }
    }
}
