/*
 * Produces a square bitmap icon for a URL, trying the shared disk cache first, then the URL
 * itself, then the site's root favicon.ico. Downloaded bytes that decode as an image are stored
 * raw in the cache, and the returned bitmap is scaled to the requested size times the cache's
 * pixel factor. Any failure yields null rather than an exception.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using MySites.Core;

namespace MySites.Android.Services
{
    public static class IconDownloaderService
    {
        public static async Task<Bitmap> DownloadIconAsync(Uri iconUrl, int size = 32)
        {
            if (iconUrl == null)
            {
                return null;
            }
            var imageFromCache = await IconsCacheService.Instance.TryGetIconFromCacheAsync(iconUrl, size).ConfigureAwait(false);
            if (imageFromCache != null) return imageFromCache;
            var result = await TryToDownloadIconAsync(iconUrl, size).ConfigureAwait(false);
            if (result != null) return result;
            if (iconUrl.AbsolutePath.EndsWith("/favicon.ico")) return null;
            return await TryToDownloadIconAsync(new Uri(string.Format("{0}://{1}/favicon.ico", iconUrl.Scheme, iconUrl.Host)), size).ConfigureAwait(false);
        }

        private static async Task<Bitmap> TryToDownloadIconAsync(Uri iconUrl, int size)
        {
            if (iconUrl == null)
            {
                return null;
            }
            try
            {
                var iconBytesTask = HttpUtils.DownloadBytes(iconUrl, CancellationToken.None);
                // The download gets 30 seconds; on timeout it is not cancelled, only no longer
                // awaited.
                var completedTask = await Task.WhenAny(iconBytesTask, Task.Delay(TimeSpan.FromSeconds(30))).ConfigureAwait(false);
                if (completedTask != iconBytesTask) return null;
                var iconBytes = await iconBytesTask;
                if (iconBytes == null || iconBytes.Length == 0) return null;
                var rawPixelsPerView = IconsCacheService.Instance.GetRawPixelsPerView();
                // Equal densities stop the decoder from rescaling, so the bitmap keeps the file's
                // own dimensions.
                using (var opts = new BitmapFactory.Options { InScaled = false, InDensity = 160, InTargetDensity = 160 })
                {
                    var image = BitmapFactory.DecodeByteArray(iconBytes, 0, iconBytes.Length, opts);
                    // Bytes that don't decode as an image are not cached.
                    if (image == null) return null;
                    using (var stream = new MemoryStream())
                    {
                        await stream.WriteAsync(iconBytes, 0, iconBytes.Length).ConfigureAwait(false);
                        stream.Seek(0, SeekOrigin.Begin);
                        await IconsCacheService.Instance.SaveIconToCacheAsync(iconUrl, stream).ConfigureAwait(false);
                        var pxSize = (int)(size * rawPixelsPerView);
                        var resizedImage = Bitmap.CreateScaledBitmap(image, pxSize, pxSize, true);
                        // CreateScaledBitmap can return the same bitmap when no scaling is needed;
                        // recycling it then would ruin the result.
                        if (resizedImage == image)
                        {
                            return resizedImage;
                        }
                        image.Recycle();
                        image.Dispose();
                        return resizedImage;
                    }
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
