// Stand-in for Android.Views menus (Mono.Android): IMenu/IMenuItem/IContextMenu and MenuInflater,
// which reads Resources/menu/<name>.xml (items with id, title, icon, visible, enabled; groups).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Host;

namespace Android.Views
{
    public interface IMenu
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);

        void Clear();

        IMenuItem FindItem(int id);

        IMenuItem GetItem(int index);

        int Size();
    }

    public interface IContextMenu : IMenu
    {
    }

    public interface IContextMenuContextMenuInfo
    {
    }

    public interface IMenuItem
    {
        int ItemId { get; }

        int GroupId { get; }

        string Title { get; }

        int Icon { get; }

        bool IsEnabled { get; }

        bool IsVisible { get; }

        IContextMenuContextMenuInfo MenuInfo { get; }

        IMenuItem SetEnabled(bool enabled);

        IMenuItem SetVisible(bool visible);

        IMenuItem SetTitle(string title);

        IMenuItem SetTitle(int title);
    }

    /// <summary>An options or context menu as built by the app.</summary>
    public sealed class Menu : Java.Lang.Object, IContextMenu
    {
        private readonly List<MenuItem> _items = new List<MenuItem>();
        private readonly IContextMenuContextMenuInfo _info;

        internal Menu(Context owner, IContextMenuContextMenuInfo info = null)
        {
            Owner = owner;
            _info = info;
        }

        /// <summary>The activity (or context) the menu belongs to.</summary>
        public Context Owner { get; }

        public IReadOnlyList<IMenuItem> Items => _items;

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            // The order argument is ignored, so items stay in the order they were added, while
            // Android sorts them by their order.
            var item = new MenuItem(Owner, groupId, itemId, title, _info);
            _items.Add(item);
            return item;
        }

        public void Clear() => _items.Clear();

        public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);

        public IMenuItem GetItem(int index) => _items[index];

        public int Size() => _items.Count;

        private sealed class MenuItem : Java.Lang.Object, IMenuItem
        {
            private readonly Context _owner;

            public MenuItem(Context owner, int groupId, int itemId, string title, IContextMenuContextMenuInfo info)
            {
                _owner = owner;
                GroupId = groupId;
                ItemId = itemId;
                Title = title;
                MenuInfo = info;
            }

            public int ItemId { get; }

            public int GroupId { get; }

            public string Title { get; private set; }

            public int Icon { get; set; }

            public bool IsEnabled { get; private set; } = true;

            public bool IsVisible { get; private set; } = true;

            public IContextMenuContextMenuInfo MenuInfo { get; }

            public IMenuItem SetEnabled(bool enabled)
            {
                IsEnabled = enabled;
                return this;
            }

            public IMenuItem SetVisible(bool visible)
            {
                IsVisible = visible;
                return this;
            }

            public IMenuItem SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public IMenuItem SetTitle(int title) => SetTitle(_owner.Resources.GetString(title));
        }

        internal static void SetIcon(IMenuItem item, int icon) => ((MenuItem)item).Icon = icon;
    }

    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _context;

        public MenuInflater(Context context)
        {
            _context = context;
        }

        public void Inflate(int menuRes, IMenu menu) => Add(AppResources.LoadXml(menuRes, "menu"), menu, 0);

        private static void Add(XElement parent, IMenu menu, int groupId)
        {
            foreach (var e in parent.Elements())
            {
                string Attr(string name) => (string)e.Attribute(AppResources.AndroidNs + name);

                if (e.Name.LocalName == "group")
                {
                    // Only the group's id is read; its visible and enabled attributes are not
                    // passed on to its items, as Android does.
                    var group = AppResources.ResolveReference(Attr("id"));
                    Add(e, menu, group);
                    continue;
                }
                if (e.Name.LocalName != "item")
                {
                    continue;
                }
                // An item's own children are never read, so a nested menu gives no submenu here,
                // unlike Android.
                var item = menu.Add(groupId, AppResources.ResolveReference(Attr("id")), 0, AppResources.ResolveText(Attr("title")));
                item.SetVisible(Attr("visible") != "false").SetEnabled(Attr("enabled") != "false");
                if (Attr("icon") is { } icon)
                {
                    Menu.SetIcon(item, AppResources.ResolveReference(icon));
                }
            }
        }
    }
}
