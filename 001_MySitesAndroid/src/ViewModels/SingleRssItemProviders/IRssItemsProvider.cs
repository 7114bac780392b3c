/*
 * Contract for stepping through feed items one at a time. An async call sets up the list, and next
 * and previous moves are guarded by the Can flags. It exposes the current item with its parsed
 * HTML and favicon, and it raises property change notifications.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using HtmlAgilityPack;
using MySites.Core.Entities;

namespace MySites.Android.ViewModels.SingleRssItemProviders
{
    public interface IRssItemsProvider : INotifyPropertyChanged
    {
        bool CanShowNextItem { get; }
        bool CanShowPreviousItem { get; }

        RssFeedItem CurrentItem { get; }

        HtmlDocument ParsedHtml { get; }
        Uri CurrentFavicon { get; }
        void GetNextItem();
        void GetPreviousItem();

        Task InitRssItemsList();

        bool MarkItemAsRead(bool isRead);
    }
}
