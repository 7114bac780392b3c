/*
 * Pages through the posts of one forum topic, one page at a time, starting at the topic's last
 * page. The next and previous commands follow one pattern: cancel pending work, move _currentPage,
 * refresh both commands' CanExecute, then reload through LoadCurrentPage. LoadCurrentPage fetches
 * with ConfigureAwait(false), so every change to Items after the await is posted to the
 * application's synchronization context, and each list change is followed by the data-changed
 * callback. A null page from the request ends in a long toast and the activity finishing, while a
 * cancelled load is dropped silently.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Widget;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Core.ForumsStuff;
using MySites.Core.Entities;

namespace MySites.Android.ViewModels
{
    public class ForumPostsListModel : BaseModel
    {
        /// <summary>
        /// Holds the posts of the page loaded last; it is cleared at the start of every load and
        /// refilled by a posted callback once the fetch returns.
        /// </summary>
        private readonly ObservableCollection<ForumPostModel> _items = new ObservableCollection<ForumPostModel>();
        private readonly ForumTopic _forumTopic;
        /// <summary>
        /// Required, so a null value throws in the constructor; it is invoked on the
        /// synchronization context after the list is cleared and again after the list is refilled.
        /// </summary>
        private readonly Action _dataChangedCallback;
        /// <summary>
        /// A 1-based page number, kept between 1 and TotalPagesCount by the CanExecute checks of
        /// the next and previous commands.
        /// </summary>
        private int _currentPage;
        private List<int> _pageNumbersList;
        private readonly ForumsRequest _forumsRequest;
        private double _desiredWidth;

        private string _currentPageString;
        private readonly string _localizedCurrentPageString;
        private readonly Action<string> _errorCallback;
        private readonly string _errorConnectingToForumString;
        private readonly DelegateCommand _nextPageCommand;
        private readonly DelegateCommand _previousPageCommand;
        private DelegateCommand _openInBrowserCommand;

        public ForumPostsListModel(BaseActivity context, ForumTopic forumTopic, Action dataChangedCallback) : base(context, forumTopic.FaviconUrl)
        {
            if (dataChangedCallback == null)
                throw new ArgumentNullException("dataChangedCallback");

            _forumTopic = forumTopic;
            _dataChangedCallback = dataChangedCallback;

            // The topic opens on its last page. With 5 pages, page 5 is shown first, next is
            // disabled (5 < 5 is false) and previous is enabled (5 > 1).
            _currentPage = _forumTopic.TotalPagesCount;
            // Enumerable.Range(1, n) gives 1..n, so 3 pages give [1, 2, 3] and 0 pages give an
            // empty list; a negative count throws ArgumentOutOfRangeException.
            _pageNumbersList = Enumerable.Range(1, _currentPage).ToList();

            _forumsRequest = new ForumsRequest(forumTopic.TopicLink);

            // Shared failure path that shows the message as a long toast and then closes the
            // activity. LoadCurrentPage posts this to the synchronization context instead of
            // calling it from its background continuation.
            _errorCallback = (errorString) =>
            {
                _context.ShowToast(errorString, ToastLength.Long);
                _context.Finish();
            };

            _localizedCurrentPageString = context.Resources.GetString(Resource.String.ForumTopicPostsList_CurrentPage);
            _errorConnectingToForumString = context.Resources.GetString(Resource.String.ForumTopicPostsList_ErrorConnectingToForum);

            // Cancels pending work through CancelAllTasks before moving the page. It then
            // refreshes both commands, because the page change affects each of their CanExecute
            // checks.
            _nextPageCommand = new DelegateCommand(async _ =>
            {
                CancelAllTasks();
                _currentPage++;
                _nextPageCommand.RaiseCanExecuteChanged();
                _previousPageCommand.RaiseCanExecuteChanged();
                await LoadCurrentPage();
            }, _ => _currentPage < _forumTopic.TotalPagesCount);

            // Mirror of the next command, stepping back one page; it is disabled on page 1.
            _previousPageCommand = new DelegateCommand(async _ =>
            {
                CancelAllTasks();
                _currentPage--;
                _nextPageCommand.RaiseCanExecuteChanged();
                _previousPageCommand.RaiseCanExecuteChanged();
                await LoadCurrentPage();
            }, _ => _currentPage > 1);

            _openInBrowserCommand = new DelegateCommand(_ =>
            {
                // Builds the topic URL for the page currently shown and hands it to an ACTION_VIEW
                // intent. It then logs an analytics event tagged with the topic host.
                var uriToOpen = global::Android.Net.Uri.Parse(_forumsRequest.GetUrlForTopicPage(_forumTopic.TopicLink, _currentPage).ToString());
                var intent = new Intent(Intent.ActionView, uriToOpen);
                _context.StartActivity(intent);
                using (var analytics = new Analytics(Context))
                {
                    analytics.SendEvent("Список постов в теме форума", "Открытие страницы форума в браузере", _forumTopic.Host);
                }
            });
        }

        /// <summary>
        /// Besides cancelling pending work, this passes each item's ParsedBlocks to the image
        /// cleanup. The ToList snapshot keeps the loop independent of later changes to Items.
        /// </summary>
        public override void CancelAllTasks()
        {
            base.CancelAllTasks();

            foreach (var parsedBlocks in Items.Select(x => x.ParsedBlocks).ToList())
            {
                Utils.Html.HtmlToSpansConverter.CleanupImages(parsedBlocks);
            }
        }

        public ObservableCollection<ForumPostModel> Items { get { return _items; } }
        
        /// <summary>
        /// Entry point for the first load. It records the width, sets the initial enabled state of
        /// both page commands and returns the load task so the caller can await it.
        /// </summary>
        public Task InitList(double width)
        {
            _desiredWidth = width;
            _nextPageCommand.RaiseCanExecuteChanged();
            _previousPageCommand.RaiseCanExecuteChanged();
            return LoadCurrentPage();
        }

        private async Task LoadCurrentPage()
        {
            try
            {
                IsLoading = true;

                // The localized format receives the current page and the total page count, in that
                // order.
                CurrentPageString = string.Format(_localizedCurrentPageString, _currentPage, _forumTopic.TotalPagesCount);
                // Clearing before the fetch removes the old page while the new one loads; the
                // posted callback tells the view that the list is now empty.
                Items.Clear();
                Application.SynchronizationContext.Post(_ => _dataChangedCallback(), null);

                // ConfigureAwait(false) lets the rest of the method continue off the calling
                // context. That is why the list updates and the error callback below are posted
                // rather than run directly.
                var posts =
                    await
                        _forumsRequest.GetPostsFromForum(_forumTopic.TopicLink, _currentPage, CancellationTokenSource.Token)
                            .ConfigureAwait(false);
                // A null result is turned into an InvalidOperationException carrying the localized
                // connection error, which the catch below routes to the error callback.
                if (posts == null)
                {
                    throw new InvalidOperationException(_errorConnectingToForumString);
                }

                var result = new List<ForumPostModel>(posts.Count);
                var host = _forumTopic.TopicLink.Host;
                foreach (var post in posts)
                {
                    result.Add(new ForumPostModel
                    {
                        Post = post,
                        ParsedBlocks = null,
                        HostName = host,
                    });
                }

                // Posts are added in one posted callback, in the order the request returned them,
                // and the view is notified once afterwards.
                Application.SynchronizationContext.Post(_ =>
                {
                    foreach (var item in result)
                    {
                        Items.Add(item);
                    }
                    _dataChangedCallback();
                }, null);
            }
            catch (InvalidOperationException e)
            {
                // The exception message becomes the toast text, and the activity is then finished.
                Application.SynchronizationContext.Post(_ => _errorCallback(e.Message), null);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // This runs on success, failure and cancellation alike.
                IsLoading = false;
            }
        }

        public string CurrentPageString
        {
            get { return _currentPageString; }
            set { SetProperty(ref _currentPageString, value); }
        }

        public DelegateCommand NextPageCommand { get { return _nextPageCommand; } }
        public DelegateCommand PreviousPageCommand { get { return _previousPageCommand; } }
        public DelegateCommand OpenInBrowserCommand { get { return _openInBrowserCommand; } }
    }

    public class ForumPostModel
    {
        public ForumPost Post { get; set; }
        public string HostName { get; set; }
        /// <summary>
        /// LoadCurrentPage leaves this null when it creates the item; CancelAllTasks passes
        /// whatever it holds to the image cleanup.
        /// </summary>
        public SpannableStringBuilder ParsedBlocks { get; set; }
    }
}
