using Android.Graphics;

namespace MySites.Android
{
    /// <summary>
    /// Colours shared by the lists and the HTML converter.
    /// </summary>
    public static class Constants
    {
        /// <summary>Titles and subjects of entries and messages already read.</summary>
        public static readonly Color ReadColor = new Color(unchecked((int)0xFF8C8C8C));

        /// <summary>Titles and subjects of unread entries and messages.</summary>
        public static readonly Color UnreadColor = new Color(unchecked((int)0xFF000000));

        /// <summary>The bar beside quoted blocks; its tint fills their background.</summary>
        public static readonly Color QuoteSpanColor = new Color(unchecked((int)0xFF2196F3));
    }
}
