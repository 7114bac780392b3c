// Stand-in for the phone and the person holding it: starts the app as the launcher does (through
// the Android stand-in's Phone), then reads one command a line from standard input, performs it on
// the UI thread as the user would, waits until the app is idle and prints the screen as text
// (ScreenPrinter). Each printed block ends with an empty line. The commands are listed in
// README.md; ids are the names in the app's Resource.Id ("list" is @android:id/list).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Host;
using Android.OS;
using Android.Preferences;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

namespace MySites.Stubs.Device
{
    internal static class Program
    {
        private static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(30);

        /// <summary>How long a finger rests before a drag moves (longer than Android's long-press timeout).</summary>
        private const int LongPressMillis = 600;

        private static readonly ScreenPrinter Screen = new ScreenPrinter();

        private static int Main()
        {
            var echo = Console.IsInputRedirected;
            try
            {
                // MYSITES_NETWORK: the phone's network from the start, wifi (default), mobile or none.
                var network = Environment.GetEnvironmentVariable("MYSITES_NETWORK");
                if (!string.IsNullOrEmpty(network))
                {
                    Phone.Network = network == "none" ? null : Enum.Parse<ConnectivityType>(network, true);
                }
                Phone.Start(typeof(MySites.Android.Resource).Assembly);
                // The launch runs after Start's own UI work: once this returns the launcher activity is created.
                UiThread.Run(() => { });
                Screen.Print();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                Console.WriteLine("error: the app did not start: " + e.Message);
                return 1;
            }
            Settle();
            Console.WriteLine();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (echo)
                {
                    Console.WriteLine("> " + line);
                }
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words[0] == "quit")
                {
                    return 0;
                }
                try
                {
                    Execute(words[0], words.Skip(1).ToArray(), line);
                    Settle();
                }
                catch (CommandException e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
                catch (Exception e)
                {
                    // The app's own exception, rethrown from the UI thread: on a phone the app would stop here.
                    Console.Error.WriteLine(e);
                    Console.WriteLine("crash: " + e.GetType().FullName + ": " + e.Message);
                    Settle();
                }
                Console.WriteLine();
            }
            return 0;
        }

        /// <summary>Waits until the app is idle, then prints the screen.</summary>
        private static void Settle()
        {
            if (!UiThread.WaitIdle(IdleTimeout))
            {
                Console.WriteLine($"busy: the app did not settle within {IdleTimeout.TotalSeconds} s");
            }
            Screen.Print();
        }

        private static void Execute(string command, string[] args, string line)
        {
            switch (command)
            {
                case "tap":
                    Tap(args);
                    break;
                case "hold":
                    Expect(args, 2, "hold <listId> <position>");
                    UiThread.Run(() =>
                    {
                        var list = FindList(args[0]);
                        list.LongPressItem(Position(list, args[1]));
                    });
                    break;
                case "type":
                    Expect(args, 1, "type <id> <text>", true);
                    var text = Regex.Match(line, @"^type\s+\S+\s?(.*)$").Groups[1].Value;
                    UiThread.Run(() =>
                    {
                        if (FindPreference(args[0]) is { } preference)
                        {
                            preference.ChangeByUser(text);
                        }
                        else
                        {
                            (Find(args[0]) as TextView ?? throw new CommandException(args[0] + " takes no text")).Text = text;
                        }
                    });
                    break;
                case "menu":
                    Expect(args, 1, "menu <itemId>");
                    var menuItem = IdOf(args[0]);
                    switch (UiThread.Run(() => Phone.CurrentActivity?.OptionsMenu?.FindItem(menuItem)))
                    {
                        case not { IsVisible: true }:
                            throw new CommandException("the menu has no item " + args[0]);
                        case { IsEnabled: false }:
                            throw new CommandException(args[0] + " is disabled");
                    }
                    Phone.SelectOptionsItem(menuItem);
                    break;
                case "context":
                    Expect(args, 1, "context <itemId>");
                    var contextItem = IdOf(args[0]);
                    switch (UiThread.Run(() => Phone.ContextMenu?.FindItem(contextItem)))
                    {
                        case not { IsVisible: true }:
                            throw new CommandException("no context menu with item " + args[0] + " is open");
                        case { IsEnabled: false }:
                            throw new CommandException(args[0] + " is disabled");
                    }
                    Phone.SelectContextItem(contextItem);
                    break;
                case "button":
                    Expect(args, 1, "button positive|negative|neutral|<item>");
                    Button(args[0]);
                    break;
                case "refresh":
                    Expect(args, 1, "refresh <id>");
                    UiThread.Run(() =>
                    {
                        var view = Find(args[0]);
                        while (view != null && !(view is SwipeRefreshLayout))
                        {
                            view = view.Parent as View;
                        }
                        ((view as SwipeRefreshLayout) ?? throw new CommandException(args[0] + " cannot be pulled to refresh")).Pull();
                    });
                    break;
                case "swipe":
                    Swipe(args);
                    break;
                case "drag":
                    Expect(args, 3, "drag <listId> <from> <to>");
                    Drag(args);
                    break;
                case "scroll":
                    Expect(args, 2, "scroll <listId> <position>");
                    UiThread.Run(() =>
                    {
                        var list = FindList(args[0]);
                        list.ScrollTo(Position(list, args[1]));
                    });
                    break;
                case "back":
                    Phone.Back();
                    break;
                case "home":
                    Phone.Home();
                    break;
                case "alarm":
                    Phone.FireAlarms();
                    break;
                case "boot":
                    Phone.Boot();
                    break;
                case "notification":
                    Expect(args, 1, "notification <n>");
                    var id = Number(args[0]);
                    if (!UiThread.Run(() => Phone.Notifications.ContainsKey(id)))
                    {
                        throw new CommandException("no notification " + id + " is posted");
                    }
                    Phone.TapNotification(id);
                    break;
                case "wait":
                    Expect(args, 1, "wait <seconds>");
                    Thread.Sleep(TimeSpan.FromSeconds(Number(args[0])));
                    break;
                case "screen":
                    break;
                default:
                    throw new CommandException("unknown command " + command);
            }
        }

        /// <summary>tap &lt;id&gt; | tap &lt;listId&gt; &lt;position&gt; [&lt;id in the row&gt;] | tap tab &lt;n&gt;</summary>
        private static void Tap(string[] args)
        {
            if (args.Length < 1 || args.Length > 3)
            {
                throw new CommandException("usage: tap <id> [<n>] | tap <listId> <position> [<id>] | tap tab <n>");
            }
            UiThread.Run(() =>
            {
                if (args[0] == "tab" && args.Length == 2)
                {
                    var bar = (Phone.CurrentActivity as AppCompatActivity)?.SupportActionBar;
                    var index = Number(args[1]);
                    if (bar == null || bar.NavigationMode != (int)ActionBarNavigationMode.Tabs || index < 0 || index >= bar.TabCount)
                    {
                        throw new CommandException("no tab " + index);
                    }
                    bar.SelectTab(bar.GetTabAt(index));
                    return;
                }
                if (args.Length == 1)
                {
                    if (FindPreference(args[0]) is { } preference)
                    {
                        var box = preference as CheckBoxPreference ?? throw new CommandException("type <key> <value> sets " + args[0]);
                        box.ChangeByUser(box.Checked ? "false" : "true");
                        return;
                    }
                    var view = Find(args[0]);
                    if (view is AbsListView)
                    {
                        throw new CommandException("tap " + args[0] + " <position> taps a row");
                    }
                    view.PerformClick();
                    return;
                }
                if (args.Length == 2 && !(Find(args[0]) is AbsListView))
                {
                    (Shown(args[0]).ElementAtOrDefault(Number(args[1])) ?? throw new CommandException($"no {args[0]} {args[1]} is shown")).PerformClick();
                    return;
                }
                var list = FindList(args[0]);
                var position = Position(list, args[1]);
                if (args.Length == 2)
                {
                    list.ClickItem(position);
                    return;
                }
                var target = IdOf(args[2]);
                var inRow = Row(list, position).FindViewById(target);
                if (inRow == null || !ScreenPrinter.IsShown(inRow))
                {
                    throw new CommandException($"row {position} of {args[0]} shows no {args[2]}");
                }
                inRow.PerformClick();
            });
        }

        /// <summary>button positive|negative|neutral presses a dialog button; button &lt;n&gt; picks item n of its list.</summary>
        private static void Button(string which)
        {
            UiThread.Run(() =>
            {
                var dialog = Phone.Dialog as AlertDialog ?? throw new CommandException("no dialog with buttons is open");
                if (int.TryParse(which, out var item))
                {
                    if (dialog.Items == null || item < 0 || item >= dialog.Items.Length)
                    {
                        throw new CommandException("the dialog has no item " + which);
                    }
                    dialog.ClickItem(item);
                    return;
                }
                var type = which switch
                {
                    "positive" => DialogButtonType.Positive,
                    "negative" => DialogButtonType.Negative,
                    "neutral" => DialogButtonType.Neutral,
                    _ => throw new CommandException("usage: button positive|negative|neutral|<item>"),
                };
                if (!dialog.Buttons.ContainsKey(type))
                {
                    throw new CommandException("the dialog has no " + which + " button");
                }
                dialog.Click(type);
            });
        }

        /// <summary>
        /// A fling across a view, or across a list row (y at the row's slot): a down, a move and an
        /// up 320 px apart within 100 ms, handed to the activity as the window hands touches.
        /// </summary>
        private static void Swipe(string[] args)
        {
            if (args.Length < 2 || args.Length > 3 || (args[^1] != "left" && args[^1] != "right"))
            {
                throw new CommandException("usage: swipe <id> [<position>] left|right");
            }
            var (target, y) = UiThread.Run(() =>
            {
                if (args.Length == 2)
                {
                    return (Find(args[0]), DisplayMetricsHeight / 2f);
                }
                var list = FindList(args[0]);
                var position = Position(list, args[1]);
                return (Row(list, position), RowY(list, position));
            });
            var (from, to) = args[^1] == "left" ? (400f, 80f) : (80f, 400f);
            var down = SystemClock.ElapsedRealtime();
            Touch(target, down, down, MotionEventActions.Down, from, y);
            Touch(target, down, down + 50, MotionEventActions.Move, (from + to) / 2, y);
            Touch(target, down, down + 100, MotionEventActions.Up, to, y);
        }

        /// <summary>
        /// A long press on row &lt;from&gt;, then the finger moves one row slot at a time to the slot
        /// of row &lt;to&gt; and lifts; the list lays out again between the moves, so the touches go
        /// to the list (as to the view that took the press), not to a row.
        /// </summary>
        private static void Drag(string[] args)
        {
            var (list, from, to) = UiThread.Run(() =>
            {
                var l = FindList(args[0]);
                return (l, Position(l, args[1]), Position(l, args[2]));
            });
            View target = list;
            var x = 240f;
            var y = UiThread.Run(() => RowY(list, from));
            var down = SystemClock.ElapsedRealtime();
            Touch(target, down, down, MotionEventActions.Down, x, y);
            Thread.Sleep(LongPressMillis);
            var step = Math.Sign(to - from) * AbsListView.RowHeight;
            for (var i = from; i != to; i += Math.Sign(to - from))
            {
                y += step;
                Touch(target, down, SystemClock.ElapsedRealtime(), MotionEventActions.Move, x, y);
            }
            Touch(target, down, SystemClock.ElapsedRealtime(), MotionEventActions.Up, x, y);
        }

        private static void Touch(View target, long downTime, long eventTime, MotionEventActions action, float x, float y)
        {
            UiThread.Run(() =>
            {
                var e = MotionEvent.Obtain(downTime, eventTime, action, x, y, 0);
                e.Target = target;
                (Phone.CurrentActivity ?? throw new CommandException("no activity is shown")).DispatchTouchEvent(e);
            });
        }

        private static float DisplayMetricsHeight => Application.Context.Resources.DisplayMetrics.HeightPixels;

        /// <summary>The middle of a shown row's slot, measured from the list's top.</summary>
        private static float RowY(AbsListView list, int position) => (position - list.FirstVisiblePosition) * AbsListView.RowHeight + AbsListView.RowHeight / 2f;

        private static View Row(AbsListView list, int position)
        {
            if (position < list.FirstVisiblePosition || position > list.LastVisiblePosition)
            {
                throw new CommandException($"row {position} is not on the screen (scroll first)");
            }
            return list.GetChildAt(position - list.FirstVisiblePosition);
        }

        private static int IdOf(string name)
        {
            var id = name == "list" ? global::Android.Resource.Id.List : AppResources.GetId("id", name);
            return id != 0 ? id : throw new CommandException("unknown id " + name);
        }

        /// <summary>
        /// The view shown with this id (in the current page of a pager, outside hidden views) that
        /// lies on top: the open dialog's view above the activity, a later drawn view above an
        /// earlier one.
        /// </summary>
        private static View Find(string name) => Shown(name).LastOrDefault() ?? throw new CommandException("no " + name + " is shown");

        /// <summary>The shown views with the id, in drawing order (the open dialog's last).</summary>
        private static IEnumerable<View> Shown(string name)
        {
            var id = IdOf(name);
            var root = Phone.Foreground ? Phone.CurrentActivity?.Window.DecorView : null;
            return new[] { root, (Phone.Dialog as AlertDialog)?.CustomView }.Where(r => r != null)
                .SelectMany(ScreenPrinter.ShownViews).Where(v => v.Id == id);
        }

        private static AbsListView FindList(string name) => Find(name) as AbsListView ?? throw new CommandException(name + " is not a list");

        private static Preference FindPreference(string key) => (Phone.CurrentActivity as PreferenceActivity)?.FindPreference(key);

        private static int Position(AbsListView list, string text)
        {
            var position = Number(text);
            var count = list.Adapter?.Count ?? 0;
            return position >= 0 && position < count ? position : throw new CommandException($"the list has no row {position} ({count} rows)");
        }

        private static int Number(string text) => int.TryParse(text, out var n) ? n : throw new CommandException(text + " is not a number");

        private static void Expect(string[] args, int count, string usage, bool atLeast = false)
        {
            if (atLeast ? args.Length < count : args.Length != count)
            {
                throw new CommandException("usage: " + usage);
            }
        }
    }

    /// <summary>A command the phone cannot carry out as given (unknown id, bad arguments).</summary>
    internal sealed class CommandException : Exception
    {
        public CommandException(string message)
            : base(message)
        {
        }
    }
}
