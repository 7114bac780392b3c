using Android.Views;

namespace MySites.Android.Utils
{
    /// <summary>
    /// Base of the list row holders: a holder caches the child views of its row and travels as the
    /// row's Tag.
    /// </summary>
    public class ListItemViewHolder : Java.Lang.Object
    {
        protected ListItemViewHolder(View view)
        {
            view.Tag = this;
        }

        /// <summary>
        /// The id of the item the row was last bound to.
        /// </summary>
        public int ItemId { get; set; }
    }
}
