// Stand-in for the phone's screen: prints, as text, what the user sees (the activity and its action
// bar, the shown views with their id names and states, each list's rows as its adapter built them,
// preferences, the open dialog with the views set into it, and context menu) and what came up
// since the last print (toasts, notifications, alarms set, intents handed to other apps, crashes).
// Read on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Preferences;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Fragment = Android.Support.V4.App.Fragment;
using ViewPager = Android.Support.V4.View.ViewPager;

namespace MySites.Stubs.Device
{
    internal sealed class ScreenPrinter
    {
        private const int MaxText = 200;

        private readonly HashSet<object> _seen = new HashSet<object>();
        private int _toasts;
        private int _intents;
        private int _crashes;

        public void Print() => Console.Write(UiThread.Run(Render));

        /// <summary>The views of a tree the user can see: shown ones, and only the current page of a pager.</summary>
        public static IEnumerable<View> ShownViews(View root)
        {
            if (root.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return root;
            foreach (var view in Children(root).SelectMany(ShownViews))
            {
                yield return view;
            }
        }

        public static bool IsShown(View view)
        {
            for (var v = view; v != null; v = v.Parent as View)
            {
                if (v.Visibility != ViewStates.Visible)
                {
                    return false;
                }
            }
            return true;
        }

        private static IEnumerable<View> Children(View view)
        {
            if (view is ViewPager pager && pager.CurrentPage != null)
            {
                var page = (pager.CurrentPage as Fragment)?.View ?? pager.CurrentPage as View;
                return page == null ? Enumerable.Empty<View>() : new[] { page };
            }
            return view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt) : Enumerable.Empty<View>();
        }

        private string Render()
        {
            var sb = new StringBuilder();
            var activity = Phone.CurrentActivity;
            if (!Phone.Foreground || activity == null)
            {
                sb.AppendLine("== home (the app is not in the foreground)");
            }
            else
            {
                sb.Append("== ").Append(activity.GetType().Name);
                if (!string.IsNullOrEmpty(activity.Title))
                {
                    sb.Append(' ').Append(Quote(activity.Title));
                }
                sb.AppendLine(activity.ProgressBarIndeterminateVisible ? " (spinner)" : "");
                if (activity is AppCompatActivity compat && compat.SupportActionBar.NavigationMode == (int)ActionBarNavigationMode.Tabs && compat.SupportActionBar.TabCount > 0)
                {
                    var bar = compat.SupportActionBar;
                    sb.AppendLine("tabs: " + string.Join(" | ", Enumerable.Range(0, bar.TabCount).Select(bar.GetTabAt)
                        .Select(t => t == bar.SelectedTab ? "[" + t.Text + "]" : t.Text)));
                }
                if (activity.OptionsMenu is { } menu && Enumerable.Range(0, menu.Size()).Any(i => menu.GetItem(i).IsVisible))
                {
                    sb.AppendLine("menu: " + Items(activity.OptionsMenu));
                }
                foreach (var child in Children(activity.Window.DecorView).Where(v => v.Visibility == ViewStates.Visible))
                {
                    AppendView(sb, child, 1);
                }
                if (activity is PreferenceActivity preferences)
                {
                    foreach (var p in preferences.Preferences)
                    {
                        sb.Append(p is PreferenceCategory ? "  " : "    ").AppendLine(p is PreferenceCategory
                            ? Quote(p.Title)
                            : $"{p.Key} {p.GetType().Name} {Quote(p.Title)} = {Quote(p.PersistedText)}");
                    }
                }
            }
            if (Phone.Dialog is { } dialog)
            {
                AppendDialog(sb, dialog);
            }
            if (Phone.ContextMenu is { } contextMenu)
            {
                sb.AppendLine("context menu: " + Items(contextMenu));
            }
            AppendNews(sb);
            return sb.ToString();
        }

        /// <summary>A line for a view worth a line (an id, a text, a list…), then its shown children one step in.</summary>
        private static void AppendView(StringBuilder sb, View view, int depth)
        {
            var name = IdName(view.Id);
            var line = Describe(view);
            var own = name != null || line.Length > 0 || view is AbsListView || view is WebView || view is ProgressBar;
            if (own)
            {
                sb.Append(' ', depth * 2).Append(name != null ? name + " " : "").Append(view.GetType().Name).AppendLine(line);
            }
            if (view is AbsListView list)
            {
                AppendRows(sb, list, depth + 1);
                return;
            }
            foreach (var child in Children(view).Where(v => v.Visibility == ViewStates.Visible))
            {
                AppendView(sb, child, own ? depth + 1 : depth);
            }
        }

        /// <summary>The rows the list holds, one line each ("[position] …"), then its footers.</summary>
        private static void AppendRows(StringBuilder sb, AbsListView list, int depth)
        {
            var rows = list.LastVisiblePosition - list.FirstVisiblePosition + 1;
            for (var i = 0; i < list.ChildCount; i++)
            {
                var row = list.GetChildAt(i);
                sb.Append(' ', depth * 2).Append(i < rows ? "[" + (list.FirstVisiblePosition + i) + "]" : "footer");
                sb.AppendLine(row.Visibility != ViewStates.Visible ? " (hidden)" : " " + string.Join(" | ", ShownViews(row).Select(RowPart).Where(p => p.Length > 0)));
            }
        }

        /// <summary>A view inside a row: its id name and state, or its text alone.</summary>
        private static string RowPart(View view)
        {
            var name = IdName(view.Id);
            var line = Describe(view).TrimStart();
            return name != null ? (name + " " + line).TrimEnd() : line;
        }

        /// <summary>The state the user sees: text, hint, check mark, image, list size, page, web page, refresh spinner, disabled.</summary>
        private static string Describe(View view)
        {
            var parts = new List<string>();
            switch (view)
            {
                case CompoundButton button:
                    parts.Add(button.Checked ? "[x]" : "[ ]");
                    parts.Add(button.Text.Length > 0 ? Quote(button.Text) : "");
                    break;
                case TextView text when text.Text.Length > 0:
                    parts.Add(Quote(text.Text));
                    parts.Add(text.TextColor.ToArgb() != global::Android.Graphics.Color.Black.ToArgb() ? "color=" + text.TextColor : "");
                    break;
                case TextView text when view is EditText && !string.IsNullOrEmpty(text.Hint):
                    parts.Add("hint " + Quote(text.Hint));
                    break;
                case ImageView image:
                    parts.Add(image.ImageResource != 0 ? "image=" + (AppResources.NameOf(image.ImageResource) ?? image.ImageResource.ToString())
                        : image.ImageBitmap != null ? $"image={image.ImageBitmap.Width}x{image.ImageBitmap.Height}"
                        : image.Drawable != null ? "image=" + image.Drawable.GetType().Name : "");
                    break;
                case AbsListView list:
                    var count = list.Adapter?.Count ?? 0;
                    parts.Add(count + " rows" + (count > 0 && (list.FirstVisiblePosition > 0 || list.LastVisiblePosition < count - 1)
                        ? $", showing {list.FirstVisiblePosition}-{list.LastVisiblePosition}" : ""));
                    break;
                case ViewPager pager when pager.Adapter != null:
                    parts.Add($"page {pager.CurrentItem + 1} of {pager.Adapter.Count}");
                    break;
                case WebView web:
                    parts.Add(web.Url ?? "(blank)");
                    if (web.Progress < 100 && web.Url != null)
                    {
                        parts.Add($"loading {web.Progress}%");
                    }
                    if (web.Content != null)
                    {
                        parts.Add(Quote(System.Text.RegularExpressions.Regex.Replace(web.Content, "<[^>]*>|\\s+", " ").Trim()));
                    }
                    break;
                case SwipeRefreshLayout refresh when refresh.Refreshing:
                    parts.Add("refreshing");
                    break;
            }
            if (view is TextView { TextFormatted: ISpanned spanned } shown && shown.Text.Length > 0)
            {
                parts.AddRange(Spans(spanned, shown.MovementMethod != null));
            }
            if (view is AutoCompleteTextView auto && auto.Suggestions.Any())
            {
                parts.Add("suggestions " + string.Join(" | ", auto.Suggestions.Select(Quote)));
            }
            if (!view.Enabled)
            {
                parts.Add("disabled");
            }
            var result = string.Join(" ", parts.Where(p => p.Length > 0));
            return result.Length > 0 ? " " + result : "";
        }

        /// <summary>What a spanned text shows beyond its characters, in text order: its loaded images, and its links where they can be tapped.</summary>
        private static IEnumerable<string> Spans(ISpanned text, bool linksTappable)
        {
            return text.GetSpans(0, text.Length(), Java.Lang.Class.FromType(typeof(object))).OrderBy(text.GetSpanStart).Select(span => span switch
            {
                DynamicDrawableSpan { Drawable: BitmapDrawable { Bitmap: { } bitmap } } => $"image={bitmap.Width}x{bitmap.Height}",
                URLSpan link when linksTappable => "link " + Quote(link.URL),
                _ => ""
            });
        }

        private static void AppendDialog(StringBuilder sb, Dialog dialog)
        {
            sb.Append("dialog");
            if (dialog.Title != null)
            {
                sb.Append(' ').Append(Quote(dialog.Title));
            }
            if (dialog is AlertDialog alert)
            {
                if (alert.Message != null)
                {
                    sb.Append(": ").Append(Quote(alert.Message));
                }
                if (dialog is ProgressDialog progress && progress.Style == ProgressDialogStyle.Horizontal)
                {
                    sb.Append($" {progress.Progress}/{progress.Max}");
                }
                sb.AppendLine();
                if (alert.CustomView != null)
                {
                    AppendView(sb, alert.CustomView, 1);
                }
                if (alert.Items != null)
                {
                    sb.AppendLine("  items: " + string.Join(" | ", alert.Items.Select((item, i) => i + " " + Quote(item))));
                }
                if (alert.Buttons.Count > 0)
                {
                    sb.AppendLine("  buttons: " + string.Join(" | ", new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral }
                        .Where(alert.Buttons.ContainsKey).Select(b => b.ToString().ToLowerInvariant() + " " + Quote(alert.Buttons[b]))));
                }
            }
            else
            {
                sb.AppendLine();
            }
        }

        /// <summary>Toasts, notifications posted or replaced, alarms set, intents to other apps and crashes since the last print.</summary>
        private void AppendNews(StringBuilder sb)
        {
            lock (Phone.Toasts)
            {
                foreach (var toast in Phone.Toasts.Skip(_toasts))
                {
                    sb.AppendLine("toast " + Quote(toast.Text));
                }
                _toasts = Phone.Toasts.Count;
            }
            lock (Phone.Notifications)
            {
                foreach (var posted in Phone.Notifications.Where(n => _seen.Add(n.Value)).OrderBy(n => n.Key))
                {
                    sb.AppendLine($"notification {posted.Key}: {Quote(posted.Value.ContentTitle)} {Quote(posted.Value.ContentText)}");
                }
            }
            lock (Phone.Alarms)
            {
                foreach (var alarm in Phone.Alarms.Where(_seen.Add))
                {
                    sb.AppendLine($"alarm every {alarm.IntervalMillis / 60000.0:0.##} min: {alarm.Operation.Intent}");
                }
            }
            foreach (var intent in Phone.StartedIntents.Skip(_intents))
            {
                sb.AppendLine("intent " + intent);
            }
            _intents = Phone.StartedIntents.Count;
            var crashes = UiThread.Crashes;
            foreach (var crash in crashes.Skip(_crashes))
            {
                sb.AppendLine("crash " + crash.GetType().FullName + ": " + crash.Message);
            }
            _crashes = crashes.Count;
        }

        private static string Items(IMenu menu)
        {
            return string.Join(" | ", Enumerable.Range(0, menu.Size()).Select(menu.GetItem).Where(i => i.IsVisible)
                .Select(i => IdName(i.ItemId) + " " + Quote(i.Title) + (i.IsEnabled ? "" : " disabled")));
        }

        private static string IdName(int id)
        {
            if (id == global::Android.Resource.Id.List)
            {
                return "list";
            }
            return id != 0 && AppResources.GetName(id) is { Kind: "id" } name ? name.Name : null;
        }

        private static string Quote(string text)
        {
            if (text == null)
            {
                return "\"\"";
            }
            text = text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n");
            return "\"" + (text.Length > MaxText ? text.Substring(0, MaxText) + "…" : text) + "\"";
        }
    }
}
