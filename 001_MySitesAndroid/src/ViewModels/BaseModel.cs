/*
 * Base view model that binds a loading flag and a site favicon, serializes the app language as
 * "lang", and holds a cancellation source plus a queue of disposables. Reading the favicon returns
 * a default drawable at once and starts one download, whose result replaces it through change
 * notification. Dispose cancels work first, then disposes each registered item once; the finalizer
 * only marks the instance disposed.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MySites.Core;
using Android.Graphics;
using Android.Content;
using MySites.Android.Services;
using System.Collections.Concurrent;
using MySites.Android.Utils;
using System.Threading;

namespace MySites.Android.ViewModels
{
    public class BaseModel: BindableBase, IDisposable
    {
        protected Uri _faviconUrl;
        /// <summary>
        /// Concurrent queue, so subclasses can register from any thread; it is drained only by
        /// Dispose(true).
        /// </summary>
        readonly ConcurrentQueue<IDisposable> _registeredDisposables = new ConcurrentQueue<IDisposable>();
        bool _isLoading;
        /// <summary>
        /// Set on the first read, so the download starts at most once per instance; SetFaviconUrl
        /// does not reset it, so a URL set after that read is never fetched.
        /// </summary>
        protected bool _isIconDownloaded;
        protected  Bitmap _faviconBitmapImage;
        protected CancellationTokenSource _cancellationTokenSource;
        bool _showProgressBar;

        protected BaseActivity _context;
        protected bool _disposed;

        [JsonProperty("lang")]
        public string CurrentLanguage { get; private set; }

        [JsonIgnore]
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        [JsonIgnore]
        public Bitmap FaviconBitmapImage
        {
            get{
                if (_isIconDownloaded)
                {
                    return _faviconBitmapImage;
                }
                
                _isIconDownloaded = true;

                _faviconBitmapImage = BitmapFactory.DecodeResource(_context.Resources, Resource.Drawable.site_icon_default);

                if (_faviconUrl == null)
                {
                    return _faviconBitmapImage;
                }

                // Requests size 32; the continuation runs only on successful completion, and a
                // null result keeps the default, while SetProperty notifies bindings to re-read
                // the cached image.
                IconDownloaderService.DownloadIconAsync(_faviconUrl, 32)
                    .ContinueWith(img =>
                {
                    if (img.Result != null)
                    {
                        SetProperty(ref _faviconBitmapImage, img.Result);
                    }
                }, TaskContinuationOptions.OnlyOnRanToCompletion);

                return _faviconBitmapImage;
            }
        }

        public void SetProgressBarVisibleWhenLoading(bool showProgressBar)
        {
            _showProgressBar = showProgressBar;
        }

        public BaseModel(BaseActivity context, Uri faviconUrl = null)
        {
            _context = context;
            _faviconUrl = faviconUrl;
            // The language is read once here, so later setting changes are not reflected.
            CurrentLanguage = new AppSettingsManager(context).ApplicationLanguage;

            _cancellationTokenSource = new CancellationTokenSource();
        }

        [JsonIgnore]
        public CancellationTokenSource CancellationTokenSource
        {
            get
            {
                return _cancellationTokenSource;
            }
        }

        [JsonIgnore]
        public Context Context
        {
            get
            {
                return _context;
            }
        }

        public void SetContext(BaseActivity context)
        {
            _context = context;
        }
        public void SetFaviconUrl(Uri faviconUri)
        {
            _faviconUrl = faviconUri;
        }

        /// <summary>
        /// Cancels the shared downloader and this token, then replaces the source, so callers must
        /// re-read CancellationTokenSource afterwards to get a live token.
        /// </summary>
        public virtual void CancelAllTasks()
        {
            ImagesDownloader.Instance.CancelAllTasks();

            if(_cancellationTokenSource!=null){
                _cancellationTokenSource.Cancel();
            }

            _cancellationTokenSource = new CancellationTokenSource();
        }

        public void Dispose()
        {
            CancelAllTasks();

            Dispose(true);
        }

        protected void RegisterDisposable(IDisposable disposable)
        {
            _registeredDisposables.Enqueue(disposable);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Loops until TryDequeue fails, so each registered item is dequeued and
                    // disposed exactly once.
                    var dequeued = true;

                    while (dequeued)
                    {
                        IDisposable disposable;
                        dequeued = _registeredDisposables.TryDequeue(out disposable);
                        if (dequeued)
                        {
                            disposable.Dispose();
                        }
                    }
                }

                // Set on both paths, so repeated Dispose calls do nothing.
                _disposed = true;
            }
        }

        ~BaseModel()
        {
            // Passes false so managed registered objects, which may already be finalized, are not
            // touched.
            Dispose(false);
        }
    }
}
