using System;
using System.Collections;
using System.Collections.Generic;
using MySites.Core.Entities;

namespace MySites.Android.ViewModels.GroupedNewsFeedModel
{
    /// <summary>
    /// A site's items of one kind (FeedWithTitleModel or PrivateMessage) under the site's name and
    /// favicon.
    /// </summary>
    public class SiteItemsGroup<T> : BaseModel, IGroupedItems
    {
        private readonly List<T> _items;

        public SiteItemsGroup(BaseActivity context, SiteEntity site, List<T> items) : base(context, site.FaviconUrl)
        {
            Title = site.DisplayName;
            _items = items;
        }

        public Type GroupItemsType => typeof(T);

        public string Title { get; }

        public IList Items => _items;
    }
}
