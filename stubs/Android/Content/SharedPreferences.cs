// Stand-in for Android's SharedPreferences (Mono.Android ISharedPreferences): one instance per
// name, persisted to shared_prefs/<name>.xml in the app's data folder; Commit writes at once and
// tells the registered listeners of each changed key on the UI thread.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Host;

namespace Android.Content
{
    /// <summary>
    /// Keeps one preferences object per file path, loaded from its XML on first use; an editor
    /// gathers puts and removals, and Commit or Apply merges them, rewrites the file and then tells
    /// listeners of each changed key on the UI thread.
    /// </summary>
    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);

        bool GetBoolean(string key, bool defValue);

        long GetLong(string key, long defValue);

        int GetInt(string key, int defValue);

        bool Contains(string key);

        ISharedPreferencesEditor Edit();

        void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);

        void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutLong(string key, long value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor Remove(string key);

        bool Commit();

        void Apply();
    }

    public interface ISharedPreferencesOnSharedPreferenceChangeListener
    {
        void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
    }

    internal sealed class SharedPreferences : ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> Instances = new Dictionary<string, SharedPreferences>();

        private readonly string _path;
        private readonly Dictionary<string, object> _map = new Dictionary<string, object>();
        /// <summary>
        /// Listeners are held strongly here; Android keeps them weakly, so a listener referenced
        /// nowhere else can stop hearing changes there.
        /// </summary>
        private readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> _listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

        private SharedPreferences(string path)
        {
            _path = path;
            if (!File.Exists(path))
            {
                return;
            }
            foreach (var e in XDocument.Load(path).Root.Elements())
            {
                var key = (string)e.Attribute("name");
                var value = (string)e.Attribute("value");
                // Any other element, such as Android's float or set, loads as its text, so a
                // stored float comes back as an empty string.
                _map[key] = e.Name.LocalName switch
                {
                    "boolean" => bool.Parse(value),
                    "long" => long.Parse(value, CultureInfo.InvariantCulture),
                    "int" => int.Parse(value, CultureInfo.InvariantCulture),
                    _ => e.Value,
                };
            }
        }

        public static SharedPreferences Get(string name)
        {
            lock (Instances)
            {
                var path = Path.Combine(Phone.DataFolder("shared_prefs"), name + ".xml");
                if (!Instances.TryGetValue(path, out var prefs))
                {
                    Instances[path] = prefs = new SharedPreferences(path);
                }
                return prefs;
            }
        }

        private T Get<T>(string key, T defValue)
        {
            lock (_map)
            {
                // A stored value of another type gives defValue here, whereas Android throws a
                // ClassCastException.
                return _map.TryGetValue(key, out var v) && v is T t ? t : defValue;
            }
        }

        public string GetString(string key, string defValue) => Get(key, defValue);

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

        public long GetLong(string key, long defValue) => Get(key, defValue);

        public int GetInt(string key, int defValue) => Get(key, defValue);

        public bool Contains(string key)
        {
            lock (_map)
            {
                return _map.ContainsKey(key);
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (_listeners)
            {
                if (!_listeners.Contains(listener))
                {
                    _listeners.Add(listener);
                }
            }
        }

        public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (_listeners)
            {
                _listeners.Remove(listener);
            }
        }

        private void Commit(Dictionary<string, object> changes)
        {
            var changed = new List<string>();
            XElement root;
            lock (_map)
            {
                foreach (var change in changes)
                {
                    var had = _map.TryGetValue(change.Key, out var old);
                    if (change.Value == null ? !had : had && Equals(old, change.Value))
                    {
                        continue;
                    }
                    if (change.Value == null)
                    {
                        _map.Remove(change.Key);
                    }
                    else
                    {
                        _map[change.Key] = change.Value;
                    }
                    changed.Add(change.Key);
                }
                root = new XElement("map", _map.OrderBy(p => p.Key, System.StringComparer.Ordinal).Select(p => p.Value switch
                {
                    string s => new XElement("string", new XAttribute("name", p.Key), s),
                    bool b => new XElement("boolean", new XAttribute("name", p.Key), new XAttribute("value", b ? "true" : "false")),
                    long l => new XElement("long", new XAttribute("name", p.Key), new XAttribute("value", l.ToString(CultureInfo.InvariantCulture))),
                    var i => new XElement("int", new XAttribute("name", p.Key), new XAttribute("value", ((int)i).ToString(CultureInfo.InvariantCulture))),
                }));
            }
            lock (Instances)
            {
                // Written beside the file, then put in its place, so a process ended meanwhile
                // leaves the old file or the whole new one.
                root.Save(_path + ".new");
                File.Move(_path + ".new", _path, true);
            }
            if (changed.Count == 0)
            {
                return;
            }
            void Notify()
            {
                ISharedPreferencesOnSharedPreferenceChangeListener[] listeners;
                lock (_listeners)
                {
                    listeners = _listeners.ToArray();
                }
                foreach (var key in changed)
                {
                    foreach (var listener in listeners)
                    {
                        listener.OnSharedPreferenceChanged(this, key);
                    }
                }
            }
            // Listeners hear on the UI thread: at once when the commit is made there.
            if (UiThread.IsCurrent)
            {
                Notify();
            }
            else
            {
                UiThread.Post(Notify);
            }
        }

        private sealed class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences _owner;
            private readonly Dictionary<string, object> _changes = new Dictionary<string, object>();

            public Editor(SharedPreferences owner)
            {
                _owner = owner;
            }

            private ISharedPreferencesEditor Put(string key, object value)
            {
                _changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            public bool Commit()
            {
                _owner.Commit(_changes);
                // Always true here; a failed write throws instead of giving false as on Android.
                return true;
            }

            /// <summary>
            /// Writes the file and notifies before returning, as Commit does; Android's apply
            /// writes the file in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}
