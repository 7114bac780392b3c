// Stand-in for Android.Preferences (Mono.Android): the default shared preferences and a
// preference screen read from Resources/xml/<name>.xml (PreferenceScreen, PreferenceCategory,
// ListPreference, CheckBoxPreference, EditTextPreference), persisting each value under its key.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Host;

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => SharedPreferences.Get(AppResources.PackageName + "_preferences");
    }

    public class Preference : Java.Lang.Object
    {
        public Preference(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public string Key { get; set; }

        public string Title { get; set; }

        public string Summary { get; set; }

        public string DefaultValue { get; set; }

        public IOnPreferenceChangeListener OnPreferenceChangeListener { get; set; }

        protected ISharedPreferences SharedPreferences => PreferenceManager.GetDefaultSharedPreferences(Context);

        /// <summary>The value as stored, for the host to show.</summary>
        public virtual string PersistedText => SharedPreferences.GetString(Key, DefaultValue);

        /// <summary>The user sets a new value: the change listener may refuse it, else it is stored.</summary>
        public bool ChangeByUser(string value)
        {
            // The new value reaches the listener as a Java.Lang.String even for a check box, where
            // Android passes a Boolean; the (bool) conversion reads such a string as false,
            // because only boxed bools set the wrapped value.
            if (OnPreferenceChangeListener != null && !OnPreferenceChangeListener.OnPreferenceChange(this, value))
            {
                return false;
            }
            Persist(value);
            return true;
        }

        protected virtual void Persist(string value) => SharedPreferences.Edit().PutString(Key, value).Commit();

        /// <summary>On joining the screen a preference with no stored value stores its default.</summary>
        internal void SetInitialValue()
        {
            if (Key != null && DefaultValue != null && !SharedPreferences.Contains(Key))
            {
                Persist(DefaultValue);
            }
        }

        public interface IOnPreferenceChangeListener
        {
            bool OnPreferenceChange(Preference preference, Java.Lang.Object newValue);
        }
    }

    public class PreferenceCategory : Preference
    {
        public PreferenceCategory(Context context)
            : base(context)
        {
        }
    }

    public class CheckBoxPreference : Preference
    {
        public CheckBoxPreference(Context context)
            : base(context)
        {
        }

        public bool Checked => SharedPreferences.GetBoolean(Key, DefaultValue == "true");

        public override string PersistedText => Checked ? "true" : "false";

        protected override void Persist(string value) => SharedPreferences.Edit().PutBoolean(Key, value == "true").Commit();
    }

    public class EditTextPreference : Preference
    {
        public EditTextPreference(Context context)
            : base(context)
        {
        }
    }

    public class ListPreference : Preference
    {
        public ListPreference(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Unset entries read as an empty array in this stub, unlike Android, where GetEntries
        /// returns null until entries are set.
        /// </summary>
        public string[] Entries { get; set; } = new string[0];

        public string[] EntryValues { get; set; } = new string[0];

        public string[] GetEntries() => Entries;

        public int FindIndexOfValue(string value) => System.Array.IndexOf(EntryValues, value);
    }

    /// <summary>An activity showing preferences read from XML files, all under one screen.</summary>
    public class PreferenceActivity : Activity
    {
        /// <summary>The preferences in screen order (categories included), for the host to show.</summary>
        public List<Preference> Preferences { get; } = new List<Preference>();

        public void AddPreferencesFromResource(int preferencesResId) => Add(AppResources.LoadXml(preferencesResId, "xml"));

        public Preference FindPreference(string key) => Preferences.FirstOrDefault(p => p.Key == key);

        private void Add(XElement element)
        {
            foreach (var e in element.Elements())
            {
                string Attr(string name) => (string)e.Attribute(AppResources.AndroidNs + name);

                Preference preference = e.Name.LocalName switch
                {
                    "PreferenceCategory" => new PreferenceCategory(this),
                    "CheckBoxPreference" => new CheckBoxPreference(this),
                    "EditTextPreference" => new EditTextPreference(this),
                    "ListPreference" => new ListPreference(this)
                    {
                        Entries = Attr("entries") is { } entries ? Resources.GetStringArray(AppResources.ResolveReference(entries)) : new string[0],
                        EntryValues = Attr("entryValues") is { } values ? Resources.GetStringArray(AppResources.ResolveReference(values)) : new string[0],
                    },
                    "PreferenceScreen" => null,
                    _ => new Preference(this),
                };
                if (preference != null)
                {
                    preference.Key = Attr("key");
                    preference.Title = AppResources.ResolveText(Attr("title"));
                    preference.Summary = AppResources.ResolveText(Attr("summary"));
                    preference.DefaultValue = AppResources.ResolveText(Attr("defaultValue"));
                    Preferences.Add(preference);
                    preference.SetInitialValue();
                }
                Add(e);
            }
        }
    }
}
