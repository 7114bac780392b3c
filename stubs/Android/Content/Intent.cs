// Stand-in for Android.Content.Intent (Mono.Android): action, data, type, component, flags and
// extras, with Intent.filterEquals for PendingIntent identity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Content
{
    /// <summary>
    /// Holds an intent's action, data, type, component, flags, categories and typed extras, with
    /// chained setters, a copying constructor and FilterEquals for matching kept intents.
    /// </summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(type);
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Intent o)
        {
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Component = o.Component;
            Flags = o.Flags;
            Categories.UnionWith(o.Categories);
            foreach (var extra in o._extras)
            {
                _extras[extra.Key] = extra.Value;
            }
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; set; }

        public ComponentName Component { get; set; }

        public ActivityFlags Flags { get; set; }

        public ISet<string> Categories { get; } = new HashSet<string>();

        /// <summary>The extras by key, for the host to read.</summary>
        public IReadOnlyDictionary<string, object> Extras => _extras;

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, long value) => Put(name, value);

        public Intent PutExtra(string name, Intent value) => Put(name, value);

        private Intent Put(string name, object value)
        {
            _extras[name] = value;
            return this;
        }

        public bool HasExtra(string name) => _extras.ContainsKey(name);

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var v) ? v as string : null;

        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;

        public int GetIntExtra(string name, int defaultValue) => _extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;

        public long GetLongExtra(string name, long defaultValue) => _extras.TryGetValue(name, out var v) && v is long l ? l : defaultValue;

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            // The title extra is put here even when the title is null; Android's createChooser
            // leaves it out then.
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }

        /// <summary>Intent.filterEquals: action, data, type, component and categories; extras ignored.</summary>
        public bool FilterEquals(Intent other)
        {
            return other != null && other.Action == Action && Equals(other.Data?.ToString(), Data?.ToString()) && other.Type == Type &&
                   Equals(other.Component, Component) && other.Categories.SetEquals(Categories);
        }

        /// <summary>
        /// This lists each extra's key and value, leaves out flags and categories, and shows only
        /// the class name after cmp; Android prints flg and cat, the package and class, and just
        /// "(has extras)".
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Component != null) parts.Add("cmp=" + Component.ClassName);
            parts.AddRange(_extras.Select(e => e.Key + "=" + e.Value));
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
    }
}
