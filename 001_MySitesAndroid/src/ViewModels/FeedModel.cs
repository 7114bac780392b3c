using System;
using Android.Content;
using Android.Graphics.Drawables;
using MySites.Core;
using MySites.Core.Entities;

namespace MySites.Android.ViewModels {
	/// <summary>
	/// Binds one RSS feed to the UI. The updating flag, unread count and title raise change
	/// notifications. The module icon is resolved from drawable resources on first read and then
	/// cached.
	/// </summary>
	public class FeedModel : BindableBase {

		readonly Context _context;
		readonly RssFeed _feed;

		bool _isUpdating;

		readonly Lazy<Drawable> _moduleIcon;

		int _unreadItemsCount;
		string _moduleTitle;

		public bool IsUpdating {
			get { return _isUpdating; }
			set { SetProperty(ref _isUpdating, value); }
		}

		public RssFeed Feed {
			get { return _feed; }
		}

		public FeedModel(Context context, RssFeed feed) {

			_context = context;
			_feed = feed;

			// The icon name is "module_" plus the lowercased module type, so a type named Foo
			// looks up module_foo. GetIdentifier returns 0 when no such drawable exists, and then
			// module_custom is used instead.
			_moduleIcon = new Lazy<Drawable>(() => {
				var fileName = _feed.ModuleType.ToString().ToLowerInvariant();
				var packageName = _context.PackageName;
				var drawableId = _context.Resources.GetIdentifier("module_" + fileName, "drawable", packageName);

				return context.Resources.GetDrawable(drawableId == 0 ? Resource.Drawable.module_custom : drawableId);
			});
		}

		public Drawable ModuleIcon { get { return _moduleIcon.Value; }}

		public int UnreadItemsCount {
			get { return _unreadItemsCount; }
			set { SetProperty(ref _unreadItemsCount, value); }
		}

		public string ModuleTitle {
			get { return _moduleTitle; }
			set { SetProperty (ref _moduleTitle, value); }
		}
	}
}
