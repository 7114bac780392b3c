/*
 * Holds one feed item for display, together with its host name and its formatted text blocks.
 */
using Android.Content;
using Android.Text;
using MySites.Core.Entities;
using IList = System.Collections.IList;

namespace MySites.Android.ViewModels
{
	public class FeedItemModel
	{
		public RssFeedItem FeedItem { get; set; }

		public string HostName { get; set; }

		public SpannableStringBuilder ParsedBlocks { get; set; }
	}
}
