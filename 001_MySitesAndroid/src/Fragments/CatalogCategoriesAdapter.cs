/*
 * Binds each catalog category to a list row that shows its name and favicon bitmap. GenerateHolder
 * wraps a row view in a ViewHolder, and UpdateViewHolder copies the item's name and bitmap into
 * it. A change to an item's favicon re-binds that item's row and notifies the list so it redraws.
 */
using MySites.Android.Utils;
using MySites.Android.ViewModels;
using Android.Graphics;
using Android.Widget;
using Android.Content;
using Android.Views;
using System.Collections.ObjectModel;

namespace MySites.Android.Fragments
{
    public class CatalogCategoriesAdapter : BaseListViewAdapter<CatalogCategory, CatalogCategoriesAdapter.ViewHolder>
    {
        public CatalogCategoriesAdapter(Context context, ObservableCollection<CatalogCategory> items, int itemLayoutId, ListView listView) : base(context, items, itemLayoutId, listView)
        {
        }

        protected override void ItemPropertyChanged(CatalogCategory sender, string propertyName)
        {
            // Only a favicon change is acted on, so a change to any other property leaves the row
            // as it was last drawn.
            if (propertyName == nameof(CatalogCategory.FaviconBitmapImage))
            {
                this.UpdateViewHolder(sender);
                this.NotifyDataSetChanged();
            }
        }

        protected override ViewHolder GenerateHolder(View view)
        {
            return new ViewHolder(view);
        }

        public override long GetItemId(int position)
        {
            // The id is taken from the item's hash code rather than its position, so an id stays
            // with its item when the item moves in the list.
            return _items[position].GetHashCode();
        }

        public override void UpdateViewHolder(CatalogCategory item, ViewHolder viewHolder)
        {
            viewHolder.SetTitle(item.CategoryName);
            viewHolder.SetIcon(item.FaviconBitmapImage);
        }

        /// <summary>
        /// Keeps the icon and name views, looked up once from the row, so re-binding does not
        /// search the view tree again.
        /// </summary>
        public class ViewHolder : ListItemViewHolder
        {
            private readonly ImageView _icon;
            private readonly TextView _catName;

            public ViewHolder(View view):base(view)
            {
                _icon = view.FindViewById<ImageView>(Resource.Id.catalogsIcon);
                _catName = view.FindViewById<TextView>(Resource.Id.catalogsName);
            }

            public void SetTitle(string categoryTitle)
            {
                _catName.Text = categoryTitle;
            }
            public void SetIcon(Bitmap image)
            {
                _icon.SetImageBitmap(image);
            }
        }
    }
}
