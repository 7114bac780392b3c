using System;
using System.Collections.Generic;

namespace MySites.Core
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Unix time in seconds; an unspecified kind counts as local time.
        /// </summary>
        public static long GetTimestamp(this DateTime dateTime)
        {
            return new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeSeconds();
        }

        /// <summary>
        /// Unescaped query pairs; empty when the URI has no query. A repeated key keeps its last
        /// value.
        /// </summary>
        public static Dictionary<string, string> GetQueryParamsDictionary(this Uri uri)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                result[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
            }
            return result;
        }

        /// <summary>
        /// "http://host/a/b/" gives "http://host/a/b"; query and fragment are kept.
        /// </summary>
        public static Uri RemoveTrailingSlashes(this Uri uri)
        {
            return new Uri(uri.GetLeftPart(UriPartial.Path).TrimEnd('/') + uri.Query + uri.Fragment);
        }

        public static bool CompareTo(this Uri uri, Uri other)
        {
            return other != null && uri.Equals(other);
        }

        /// <summary>
        /// Reports through a progress that may be null.
        /// </summary>
        public static void ReportStatus(this IProgress<int> progress, int value)
        {
            if (progress != null)
            {
                progress.Report(value);
            }
        }

        /// <summary>
        /// The number the text starts with, e.g. 300 for "300px"; -1 when it starts with no digit.
        /// </summary>
        public static int GetLeadingInt(this string text)
        {
            var digits = 0;
            while (text != null && digits < text.Length && char.IsDigit(text[digits]))
            {
                digits++;
            }
            int result;
            return digits > 0 && int.TryParse(text.Substring(0, digits), out result) ? result : -1;
        }

        internal static Uri ToUri(this string text)
        {
            Uri uri;
            return Uri.TryCreate(text, UriKind.Absolute, out uri) ? uri : null;
        }
    }
}
