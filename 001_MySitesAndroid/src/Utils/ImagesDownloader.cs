using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using MySites.Core;

namespace MySites.Android.Utils
{
    /// <summary>
    /// The process-wide fetcher of article images. Downloaded images are kept as files in the
    /// app's cache folder (ImagesCache), and on request in memory. Each returned bitmap is a new
    /// one, scaled to the width asked for, so callers may recycle it. CancelAllTasks stops the
    /// downloads under way and the work linked to TokenSource.
    /// </summary>
    public class ImagesDownloader
    {
        private const int MemoryCacheCapacity = 32;

        private static readonly ImagesDownloader _instance = new ImagesDownloader();

        private readonly object _syncRoot = new object();
        private readonly Dictionary<string, byte[]> _memoryCache = new Dictionary<string, byte[]>();
        private readonly Queue<string> _memoryCacheOrder = new Queue<string>();

        private string _imagesFolder;
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();

        private ImagesDownloader()
        {
        }

        public static ImagesDownloader Instance => _instance;

        /// <summary>
        /// Screen pixels per view pixel (the display density); 0 until Init.
        /// </summary>
        public float RawPixelsPerViewPixel { get; private set; }

        /// <summary>
        /// While true, HtmlToSpansConverter.DownloadImages fetches nothing.
        /// </summary>
        public bool Paused { get; set; }

        public CancellationTokenSource TokenSource
        {
            get
            {
                lock (_syncRoot)
                {
                    return _tokenSource;
                }
            }
        }

        public void Init(Context context, int densityDpi, float density)
        {
            RawPixelsPerViewPixel = density;
            _imagesFolder = System.IO.Path.Combine(context.CacheDir.AbsolutePath, "ImagesCache");
            Directory.CreateDirectory(_imagesFolder);
        }

        /// <summary>
        /// Cancels every download and all work linked to the current TokenSource, and puts a new
        /// TokenSource in its place.
        /// </summary>
        public void CancelAllTasks()
        {
            CancellationTokenSource cancelled;
            lock (_syncRoot)
            {
                cancelled = _tokenSource;
                _tokenSource = new CancellationTokenSource();
            }

            cancelled.Cancel();
        }

        /// <summary>
        /// The image from the memory cache (when useMemoryCache) or the disk cache, scaled; null
        /// when it is not cached or the token is cancelled.
        /// </summary>
        public async Task<Bitmap> TryGetImageFromCache(Uri imageUri, int maxWidth, int desiredWidth, CancellationToken token, bool useMemoryCache)
        {
            var key = GetCacheKey(imageUri);
            byte[] data = null;
            if (useMemoryCache)
            {
                lock (_syncRoot)
                {
                    _memoryCache.TryGetValue(key, out data);
                }
            }

            try
            {
                if (data == null)
                {
                    var filePath = System.IO.Path.Combine(_imagesFolder, key);
                    if (!File.Exists(filePath))
                    {
                        return null;
                    }

                    data = await File.ReadAllBytesAsync(filePath, token).ConfigureAwait(false);
                    if (useMemoryCache)
                    {
                        AddToMemoryCache(key, data);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }

            return Decode(data, maxWidth, desiredWidth);
        }

        /// <summary>
        /// Downloads the image, stores it in the caches and returns it scaled; null when the
        /// answer is no image or the download is cancelled by CancelAllTasks.
        /// </summary>
        public async Task<Bitmap> DownloadImage(Uri imageUri, int maxWidth, int desiredWidth, bool useMemoryCache)
        {
            byte[] data;
            try
            {
                data = await HttpUtils.DownloadBytes(imageUri, TokenSource.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return null;
            }

            var bitmap = data == null ? null : Decode(data, maxWidth, desiredWidth);
            if (bitmap == null)
            {
                return null;
            }

            var key = GetCacheKey(imageUri);
            if (useMemoryCache)
            {
                AddToMemoryCache(key, data);
            }

            try
            {
                await File.WriteAllBytesAsync(System.IO.Path.Combine(_imagesFolder, key), data).ConfigureAwait(false);
            }
            catch (IOException)
            {
                // The image is shown even when it cannot be cached.
            }

            return bitmap;
        }

        /// <summary>
        /// The width is the desired one (in view pixels) or else the image's own, in screen
        /// pixels, and never more than maxWidth; the height keeps the proportions. For example a
        /// 300x200 image at density 2 with maxWidth 480 gives 480x320.
        /// </summary>
        private Bitmap Decode(byte[] data, int maxWidth, int desiredWidth)
        {
            var options = new BitmapFactory.Options { InScaled = false };
            var original = BitmapFactory.DecodeByteArray(data, 0, data.Length, options);
            if (original == null || original.Width <= 0 || original.Height <= 0)
            {
                return null;
            }

            var density = RawPixelsPerViewPixel > 0 ? RawPixelsPerViewPixel : 1;
            var width = (int)((desiredWidth > 0 ? desiredWidth : original.Width) * density);
            if (maxWidth > 0 && width > maxWidth)
            {
                width = maxWidth;
            }

            var height = Math.Max(1, (int)((long)original.Height * width / original.Width));
            var scaled = Bitmap.CreateScaledBitmap(original, width, height, true);
            if (scaled != original)
            {
                original.Recycle();
                original.Dispose();
            }

            return scaled;
        }

        private void AddToMemoryCache(string key, byte[] data)
        {
            lock (_syncRoot)
            {
                if (_memoryCache.ContainsKey(key))
                {
                    return;
                }

                // The oldest image leaves first.
                if (_memoryCacheOrder.Count >= MemoryCacheCapacity)
                {
                    _memoryCache.Remove(_memoryCacheOrder.Dequeue());
                }

                _memoryCache[key] = data;
                _memoryCacheOrder.Enqueue(key);
            }
        }

        private static string GetCacheKey(Uri imageUri)
        {
            using (var sha1 = SHA1.Create())
            {
                return Convert.ToHexString(sha1.ComputeHash(Encoding.UTF8.GetBytes(imageUri.ToString())));
            }
        }
    }
}
