/*
 * Stores downloaded icon bytes as files under the app cache directory, named from the URL, and
 * decodes them back into scaled bitmaps. One lazily created shared instance is used. Init must run
 * first to set the folder and scale factor; until then the cache calls fail inside their catch
 * blocks and return null or nothing. A single-slot semaphore serialises reads, writes and deletes,
 * so these operations on this instance never overlap.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.Widget;
using Java.Net;

namespace MySites.Android.Services
{
    public class IconsCacheService
    {
        private static string _faviconsFolder;
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Volatile so the unlocked first check in Instance sees a fully built instance; creation
        /// is double-checked under SyncRoot.
        /// </summary>
        private static volatile IconsCacheService _instance;

        private int _density;
        private double _rawPixelsPerViewPixel;
        /// <summary>
        /// Applied after lowercasing, so every character outside a-z, digits, underscore and hyphen
        /// is removed from the file name.
        /// </summary>
        private readonly Regex _invalidCharsRegex = new Regex("[^a-z0-9_-]");
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1);

        private IconsCacheService()
        {
        }

        public static IconsCacheService Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                lock (SyncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new IconsCacheService();
                    }
                }

                return _instance;
            }
        }

        public void Init(global::Android.Content.Context context, int screenDensity, double rawPixelsPerViewPixel)
        {
            _density = screenDensity;
            _rawPixelsPerViewPixel = 1;
            // Static, so the single instance shares it; the directory is created if missing.
            _faviconsFolder = Path.Combine(context.CacheDir.AbsolutePath, "IconsCache");
            if (!Directory.Exists(_faviconsFolder))
            {
                Directory.CreateDirectory(_faviconsFolder);
            }
        }

        public async Task<global::Android.Graphics.Bitmap> TryGetIconFromCacheAsync(Uri iconUrl, int size)
        {
            if (iconUrl == null)
            {
                return null;
            }

            await _semaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                var fileNameRaw = iconUrl.ToString().ToLowerInvariant();
                var fileName = _invalidCharsRegex.Replace(fileNameRaw, "");

                var iconFilePath = Path.Combine(_faviconsFolder, fileName);
                if (!File.Exists(iconFilePath))
                {
                    return null;
                }

                var opts = new global::Android.Graphics.BitmapFactory.Options { InScaled = false, InDensity = 160, InTargetDensity = 160 };
                var originalBitmap = await global::Android.Graphics.BitmapFactory.DecodeFileAsync(iconFilePath, opts).ConfigureAwait(false);
                var pxSize = (int)(size * _rawPixelsPerViewPixel);
                // A file that fails to decode gives a null bitmap, so the scaling call throws into
                // the catch and null is returned.
                var result = global::Android.Graphics.Bitmap.CreateScaledBitmap(originalBitmap, pxSize, pxSize, true);
                // The source is only recycled when scaling produced a new bitmap.
                if (result != originalBitmap)
                {
                    originalBitmap.Recycle();
                    originalBitmap.Dispose();
                }
                return result;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        public async Task SaveIconToCacheAsync(Uri iconUrl, Stream imageContentStream)
        {
            if (iconUrl == null)
            {
                return;
            }

            await _semaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                var fileNameRaw = iconUrl.ToString().ToLowerInvariant();
                var fileName = _invalidCharsRegex.Replace(fileNameRaw, "");

                using (var icoFileStream = File.Create(Path.Combine(_faviconsFolder, fileName), 2048))
                {
                    var buf = new byte[2048];
                    int bytesRead;
                    // Copies the stream in 2 KB chunks.
                    while ((bytesRead = await imageContentStream.ReadAsync(buf, 0, 2048)) > 0)
                    {
                        await icoFileStream.WriteAsync(buf, 0, bytesRead);
                    }
                }
            }
            catch
            {
                // Ignore
            }
            finally
            {
                _semaphoreSlim.Release();
                // The caller's stream is rewound even on failure so it can be read again.
                imageContentStream.Seek(0, SeekOrigin.Begin);
            }
        }

        public async Task TryRemoveIconFromCache(Uri iconUrl)
        {
            if (iconUrl == null)
            {
                return;
            }
            await _semaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                var fileNameRaw = iconUrl.ToString().ToLowerInvariant();
                var fileName = _invalidCharsRegex.Replace(fileNameRaw, "");
                var iconFilePath = Path.Combine(_faviconsFolder, fileName);

                // Removing an icon that isn't cached does nothing.
                if (File.Exists(iconFilePath))
                {
                    File.Delete(iconFilePath);
                }
            }
            catch
            {
                // Ignore
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Multiplier applied to the requested size by both this cache and the downloader.
        /// </summary>
        public double GetRawPixelsPerView()
        {
            return _rawPixelsPerViewPixel;
        }
    }
}
