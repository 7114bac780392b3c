// Stand-in for the analytics SDK (Android.Gms.Analytics) and NineOldAndroids: the tracker keeps
// the hits it is sent, in memory, for the host to read; nothing leaves the phone.
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Analytics
{
    /// <summary>
    /// NewTracker only checks that the configuration XML loads and then ignores it, unlike the SDK,
    /// which applies the tracker settings read from that file.
    /// </summary>
    public class GoogleAnalytics : Java.Lang.Object
    {
        private static readonly GoogleAnalytics Instance = new GoogleAnalytics();

        /// <summary>Every hit sent by any tracker, oldest first.</summary>
        public static List<IDictionary<string, string>> Hits { get; } = new List<IDictionary<string, string>>();

        public static GoogleAnalytics GetInstance(Context context) => Instance;

        /// <summary>A tracker configured by an XML resource (which must exist).</summary>
        public Tracker NewTracker(int configResId)
        {
            Host.AppResources.LoadXml(configResId, "xml");
            return new Tracker();
        }
    }

    public class Tracker : Java.Lang.Object
    {
        private string _screenName;

        public void SetScreenName(string screenName) => _screenName = screenName;

        public void Send(IDictionary<string, string> parameters)
        {
            var hit = new Dictionary<string, string>(parameters);
            if (_screenName != null)
            {
                hit["&cd"] = _screenName;
            }
            lock (GoogleAnalytics.Hits)
            {
                GoogleAnalytics.Hits.Add(hit);
            }
        }
    }

    public static class HitBuilders
    {
        public class HitBuilder<T> : Java.Lang.Object where T : HitBuilder<T>
        {
            private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();

            protected HitBuilder(string type)
            {
                _parameters["&t"] = type;
            }

            protected T Set(string name, string value)
            {
                _parameters[name] = value;
                return (T)this;
            }

            public IDictionary<string, string> Build() => new Dictionary<string, string>(_parameters);
        }

        public class ScreenViewBuilder : HitBuilder<ScreenViewBuilder>
        {
            public ScreenViewBuilder()
                : base("screenview")
            {
            }
        }

        public class EventBuilder : HitBuilder<EventBuilder>
        {
            public EventBuilder()
                : base("event")
            {
            }

            public EventBuilder SetCategory(string category) => Set("&ec", category);

            public EventBuilder SetAction(string action) => Set("&ea", action);

            public EventBuilder SetLabel(string label) => Set("&el", label);

            public EventBuilder SetValue(long value) => Set("&ev", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public class ExceptionBuilder : HitBuilder<ExceptionBuilder>
        {
            public ExceptionBuilder()
                : base("exception")
            {
            }

            public ExceptionBuilder SetDescription(string description) => Set("&exd", description);

            public ExceptionBuilder SetFatal(bool fatal) => Set("&exf", fatal ? "1" : "0");
        }
    }
}

namespace NineOldAndroids.Animation
{
    /// <summary>The app imports this namespace (NineOldAndroids) without naming a type of it.</summary>
    public sealed class ObjectAnimator
    {
    }
}
