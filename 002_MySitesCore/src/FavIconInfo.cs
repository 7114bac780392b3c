using System;

namespace MySites.Core
{
    /// <summary>
    /// An icon a page links to; Size is the largest side given in its "sizes", 0 when not given.
    /// </summary>
    public class FavIconInfo
    {
        public Uri IconUrl { get; set; }

        public int Size { get; set; }
    }
}
