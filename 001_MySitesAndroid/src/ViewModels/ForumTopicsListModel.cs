/*
 * Runs a paged list of forum topics for one forum feed and marks each topic read or unread by
 * comparing it with the last post id stored for its link. InitList loads the ignored forum ids and
 * the stored post ids, then fetches the first page through LoadMoreItemsAsync. Each later call to
 * LoadMoreItemsAsync filters, marks, counts and appends one more page. Marking topics read, one at
 * a time or all at once, updates the in-memory dictionary, the database and the unread count sent
 * through EventsManager. The refresh command, or a settings-change event for the same host, clears
 * the list and starts again from page one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Android.ViewModels.SingleRssItemProviders;
using MySites.Android.Views;
using MySites.Core;
using MySites.Core.Entities;
using MySites.Core.ForumsStuff;
using Newtonsoft.Json;

namespace MySites.Android.ViewModels
{
	public class ForumTopicsListModel : BaseModel
	{
		private readonly RssFeed _forumFeed;

		private readonly Action _itemsChangedCallback;

		private readonly Action<string> _errorCallback;

		private readonly ForumsRequest _forumsRequest;

		private DelegateCommand _forumSettingsCommand;

		private DelegateCommand _markAllAsReadCommand;

		/// <summary>
		/// Forum ids whose topics are dropped from every page. A topic is dropped when either its
		/// own forum or its parent forum is in the list.
		/// </summary>
		private List<int> _ignoredForumIds;

		/// <summary>
		/// Maps a topic link string to the highest post id the user has seen. A topic counts as
		/// read when this value is at least the topic's LastPostId.
		/// </summary>
		private Dictionary<string, int> _lastKnownPostIdsDictionary;

		/// <summary>
		/// The next page to request. It starts at 1, goes up only after a page comes back, and is
		/// reset to 1 by Reload.
		/// </summary>
		private int _currentPageNumber = 1;

		private readonly string _forumSettingsFolder;

		private IDisposable _forumSettingsChanged;

		private DelegateCommand _refreshCommand;

		public List<int> IgnoredForumIds { get { return _ignoredForumIds; } }

		public bool HasTopics
		{
			get { return Items != null && Items.Count > 0; }
			set { OnPropertyChanged(); }
		}

		public Dictionary<string, int> LastKnownPostIdsDictionary { get { return _lastKnownPostIdsDictionary; } }

		public ObservableCollection<ForumTopic> Items { get { return _items; } }

		public DelegateCommand RefreshCommand { get { return _refreshCommand; } }

		public DelegateCommand ForumSettingsCommand { get { return _forumSettingsCommand; } }

		public ForumTopicsListModel(BaseActivity activity, RssFeed forumFeed, Action itemsChangedCallback) : base(activity, forumFeed.FaviconUrl)
		{
			if (itemsChangedCallback == null)
				throw new ArgumentNullException("itemsChangedCallback");

			_forumFeed = forumFeed;
			_itemsChangedCallback = itemsChangedCallback;
			// Errors from the topic request are reported by this callback, which shows a long
			// toast and then closes the activity.
			_errorCallback = errorString =>
			{
				_context.ShowToast(errorString, ToastLength.Long);
				_context.Finish();
			};

			// Per-host ignore lists are read from files in this folder. The folder is created here
			// so that the path exists before LoadIgnoredForumIdsList runs.
			_forumSettingsFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "ForumSettings");
			if (!Directory.Exists(_forumSettingsFolder))
				Directory.CreateDirectory(_forumSettingsFolder);

			_forumsRequest = new ForumsRequest(_forumFeed.FeedUrl);

			InitCommands();

			InitEventListeners();
		}

		private void InitCommands()
		{
			_forumSettingsCommand = new DelegateCommand(_ => { _context.NavigateTo<RssFeed>(typeof(ForumSettingsView), _forumFeed); });

			// Before any topic is flagged, each unread topic's LastPostId is written to the
			// dictionary and the database, so the read state survives a reload. The command can
			// run only while some topic is unread, so RaiseCanExecuteChanged disables it once
			// every topic is flagged.
			_markAllAsReadCommand = new DelegateCommand(async _ =>
			{
				IsLoading = true;

				var lastCommentsPerTopics = new Dictionary<string, int>();
				foreach (var topic in Items.Where(x => !x.IsRead))
				{
					string url = topic.TopicLink.ToString();
					LastKnownPostIdsDictionary[url] = topic.LastPostId;

					lastCommentsPerTopics[url] = topic.LastPostId;
				}

				var siteEntity = new SiteEntity { Id = _forumFeed.SiteId };

				using (var db = new Database())
				{
					await db.SetForumTopicLastCommentIdsAsync(siteEntity, lastCommentsPerTopics);
					await db.SetForumUnreadItemsCountAsync(siteEntity, 0);
				}

				foreach (var topic in Items)
				{
					topic.IsRead = true;
				}

				_markAllAsReadCommand.RaiseCanExecuteChanged();

				EventsManager.Instance.SendForumUnreadCountChanged(siteEntity, 0);

				_itemsChangedCallback();

				IsLoading = false;

				using (var analytics = new Analytics(Context))
				{
					analytics.SendEvent("Список тем форума", "Отметка всех тем форума прочитанными");
				}

			}, _ => Items.Any(x => !x.IsRead));

			_refreshCommand = new DelegateCommand(_ =>
			{
				using (var analytics = new Analytics(Context))
				{
					analytics.SendEvent("Список тем форума", "Обновление списка тем форума");
				}
				ReloadTopicsList();
			});
		}

		public DelegateCommand MarkAllAsReadCommand { get { return _markAllAsReadCommand; } }

		public async Task InitList()
		{
			IsLoading = true;

			// The ignore list and the stored post ids must be loaded before the first page,
			// because LoadMoreItemsAsync filters topics and sets IsRead from them.
			LoadIgnoredForumIdsList();

			using (var db = new Database())
			{
				_lastKnownPostIdsDictionary = await db.GetForumLastCommentIdsAsync(new SiteEntity { Id = _forumFeed.SiteId }) ?? new Dictionary<string, int>();
			}

			await LoadMoreItemsAsync();

			HasTopics = true;
			_markAllAsReadCommand.RaiseCanExecuteChanged();
		}

		private void ReloadTopicsList()
		{
			CancelAllTasks();

			LoadIgnoredForumIdsList();
			Reload();
		}

		public async Task SetIsReadStateForTopic(ForumTopic topic, bool isRead)
		{
			if (topic.IsRead == isRead)
				return;

			// Marking a topic unread stores one less than its last post id. For example, with
			// LastPostId 120 the stored value is 119, and the check 119 >= 120 makes the topic
			// unread again after a reload.
			int latestPostId = isRead ? topic.LastPostId : topic.LastPostId - 1;

			LastKnownPostIdsDictionary[topic.TopicLink.ToString()] = latestPostId;
			var siteEntity = new SiteEntity { Id = _forumFeed.SiteId };
			topic.IsRead = isRead;

			// The count is taken after topic.IsRead has changed, so it already includes this
			// topic's new state.
			var newTopicsCount = Items.Count(x => !x.IsRead);

			using (var db = new Database())
			{
				await db.SetForumUnreadItemsCountAsync(siteEntity, newTopicsCount);
				await db.SetForumTopicLastCommentIdAsync(siteEntity, topic.TopicLink, latestPostId);
			}

			EventsManager.Instance.SendForumUnreadCountChanged(siteEntity, newTopicsCount);

			// The list callback and the command refresh are posted to the application's
			// synchronization context instead of being called directly after the awaits.
			var context = Application.SynchronizationContext;

			context.Post(_ =>
			{
				_itemsChangedCallback();
				_markAllAsReadCommand.RaiseCanExecuteChanged();
			}, null);
		}

		private void LoadIgnoredForumIdsList()
		{
			try
			{
				// The settings file is named after the feed's host. If the file is missing or an
				// IOException occurs, the list already in memory is left as it is.
				var filename = Path.Combine(_forumSettingsFolder, _forumFeed.FeedUrl.Host);

				if (!File.Exists(filename))
					return;

				using (var fs = File.OpenRead(filename))
				using (var sr = new StreamReader(fs))
				using (var jsonreader = new JsonTextReader(sr))
				{
					var serializer = new JsonSerializer();
					_ignoredForumIds = serializer.Deserialize<List<int>>(jsonreader);
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				// This runs even on the early return, so the list is never null after this method,
				// including when the file holds a JSON null.
				if (_ignoredForumIds == null)
					_ignoredForumIds = new List<int>();
			}
		}

		private void InitEventListeners()
		{
			// Only settings changes for this feed's host trigger a reload. The subscription is
			// registered with the base so that it is disposed along with the model.
			_forumSettingsChanged = EventsManager.Instance.ForumSettingsChanged.Where(x => x == _forumFeed.FeedUrl.Host).Subscribe(x => ReloadTopicsList());
			RegisterDisposable(_forumSettingsChanged);
		}

		public async Task<uint> LoadMoreItemsAsync()
		{
			IsLoading = true;

			try
			{
				var topics = await _forumsRequest.GetForumTopicsPageAsync(_currentPageNumber, CancellationTokenSource.Token);

				if (topics != null)
				{
					uint addedTopics = 0;

					// The dictionary lookups below see only topics that passed the ignore filter.
					// addedTopics therefore counts filtered topics, not everything the page
					// returned.
					var forumTopics = topics.Where(x => !IgnoredForumIds.Contains(x.ForumId) && !IgnoredForumIds.Contains(x.ParentForumId)).ToList();

					foreach (var topic in forumTopics)
					{
						var url = topic.TopicLink.ToString();

						if (LastKnownPostIdsDictionary.ContainsKey(url))
						{
							var lastKnownPostId = LastKnownPostIdsDictionary[url];
							// A topic with no stored entry keeps the IsRead value it arrived with.
							topic.IsRead = lastKnownPostId >= topic.LastPostId;
						}

						addedTopics++;
					}

					// This runs before the topics are appended to Items, because it adds the
					// page's unread count to the count already in Items. Appending first would
					// count the new page twice.
					await UpdateNewTopicsDbCount(forumTopics);

					foreach (var forumTopic in forumTopics)
					{
						Items.Add(forumTopic);
					}

					_currentPageNumber++;

					IsLoading = false;
					HasTopics = true;

					// An empty page changes nothing; telling the list would lay it out again and
					// its scroll callback would ask for the next page over and over.
					if (addedTopics > 0)
					{
						Application.SynchronizationContext.Post(_ =>
						{
							_itemsChangedCallback();
							_markAllAsReadCommand.RaiseCanExecuteChanged();
						}, null);
					}

					return addedTopics;
				}

				IsLoading = false;
				HasTopics = true;
			}
			catch (InvalidOperationException e)
			{
				// The error callback closes the activity, so it is posted rather than run inside
				// the catch.
				Application.SynchronizationContext.Post(_ =>
				{
					_errorCallback(e.Message);
				}, null);
			}
			catch (OperationCanceledException)
			{
				IsLoading = false;
				HasTopics = true;
			}

			// Every path that reaches this point, whether no page, an error or a cancellation,
			// returns zero added topics after the mark-all command has been refreshed.
			Application.SynchronizationContext.Post(_ =>
			{
				_markAllAsReadCommand.RaiseCanExecuteChanged();
			}, null);

			return 0;
		}

		private async Task UpdateNewTopicsDbCount(List<ForumTopic> forumTopics)
		{
			// The total is the unread topics already listed plus the unread topics on the incoming
			// page. This total is stored in the database and broadcast to listeners.
			int newTopicsCount = Items.Count(x => !x.IsRead) + forumTopics.Count(x => !x.IsRead);
			var siteEntity = new SiteEntity { Id = _forumFeed.SiteId };

			using (var db = new Database())
			{
				await db.SetForumUnreadItemsCountAsync(siteEntity, newTopicsCount);
			}

			EventsManager.Instance.SendForumUnreadCountChanged(siteEntity, newTopicsCount);
		}

		private void Reload()
		{
			_items.Clear();
			// Pending requests are cancelled by ReloadTopicsList before this point, so no older
			// page can append to the cleared list. Paging restarts from the first page.
			_currentPageNumber = 1;

			HasTopics = true;

			var context = Application.SynchronizationContext;

			context.Post(_ =>
			{
				_itemsChangedCallback();
			}, null);

			LoadMoreItemsAsync();
		}

		private readonly ObservableCollection<ForumTopic> _items = new ObservableCollection<ForumTopic>();
	}
}
