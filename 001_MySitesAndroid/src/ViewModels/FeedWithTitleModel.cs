/*
 * A bindable holder that pairs one RSS item with the title of its feed. FeedTitle and Item store
 * their values through the base SetProperty, while ParsedBlocks is a plain auto-property.
 */
using Android.Text;
using MySites.Core;
using MySites.Core.Entities;

namespace MySites.Android.ViewModels
{
    public class FeedWithTitleModel : BindableBase
    {
        string _feedTitle;
        RssFeedItem _item;

        /// <summary>
        /// Gets or sets feed name.
        /// </summary>
        public string FeedTitle
        {
            get
            {
                return _feedTitle;
            }
            set
            {
                SetProperty(ref _feedTitle, value);
            }
        }

        public RssFeedItem Item
        {
            get
            {
                return _item;
            }
            set
            {
                SetProperty(ref _item, value);
            }
        }

        /// <summary>
        /// Unlike the two properties above, assigning this one does not go through SetProperty.
        /// </summary>
        public SpannableStringBuilder ParsedBlocks { get; set; }
    }
}
