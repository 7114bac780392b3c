using System;
using System.Net;

namespace MySites.Core
{
    /// <summary>
    /// Outcome of one HTTP request. A request that got no answer has status 0, or RequestTimeout
    /// when it ran out of time, and a null Content.
    /// </summary>
    public class DownloadContentResult
    {
        public string Content { get; set; }

        public HttpStatusCode ResponseStatusCode { get; set; }

        /// <summary>
        /// The address after redirects.
        /// </summary>
        public Uri RealContentUri { get; set; }

        internal byte[] ContentBytes { get; set; }
    }
}
