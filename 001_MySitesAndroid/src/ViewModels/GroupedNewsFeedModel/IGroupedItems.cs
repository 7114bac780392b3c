using System;
using System.Collections;
using System.ComponentModel;
using Android.Graphics;

namespace MySites.Android.ViewModels.GroupedNewsFeedModel
{
    /// <summary>
    /// One site's part of the combined feed: its name and icon over its items of one kind
    /// (GroupItemsType).
    /// </summary>
    public interface IGroupedItems : INotifyPropertyChanged
    {
        Type GroupItemsType { get; }

        string Title { get; }

        Bitmap FaviconBitmapImage { get; }

        IList Items { get; }
    }
}
