// Stand-in for Android.Content.Res, Android.Content.PM, Android.OS, Android.Util, Android.Net,
// Android.Database.Sqlite, Android.Runtime and the root Android.Resource of Mono.Android.
using System;
using System.Diagnostics;
using Android.Graphics.Drawables;
using Android.Host;

namespace Android
{
    /// <summary>The framework's own resource ids the app names.</summary>
    public static class Resource
    {
        public static class Id
        {
            public const int List = 16908298;
            public const int Home = 16908332;
        }

        public static class Layout
        {
            public const int SimpleDropDownItem1Line = 17367050;
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's resources: values from Resources/values*/*.xml, names and ids from its Resource class.</summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources App = new Resources();

        /// <summary>
        /// Returns the app's own resources in this stub, unlike Android, where Resources.System
        /// holds only the framework's resources and no app resources.
        /// </summary>
        public static Resources System => App;

        public Android.Util.DisplayMetrics DisplayMetrics => Android.Util.DisplayMetrics.Screen;

        /// <summary>
        /// A new Configuration is made on each read, so its locale follows Phone.Language at the
        /// time of the call.
        /// </summary>
        public Configuration Configuration => new Configuration();

        public string GetString(int id) => AppResources.GetString(id);

        public string[] GetStringArray(int id) => AppResources.GetStringArray(id);

        public Android.Graphics.Color GetColor(int id) => new Android.Graphics.Color(AppResources.GetColor(id));

        public float GetDimension(int id) => AppResources.GetDimension(id, DisplayMetrics.Density);

        public Drawable GetDrawable(int id) => new BitmapDrawable(this, Android.Graphics.BitmapFactory.DecodeResource(this, id)) { ResourceId = id };

        public string GetResourceName(int id)
        {
            var name = AppResources.GetName(id) ?? throw new NotFoundException($"Unable to find resource ID #0x{id:x}");
            return AppResources.PackageName + ":" + name.Kind + "/" + name.Name;
        }

        /// <summary>The id of a resource by name and kind ("drawable", "string"…), 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) => AppResources.GetId(defType, name);

        public class NotFoundException : Exception
        {
            public NotFoundException(string message)
                : base(message)
            {
            }
        }
    }

    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; } = new Java.Util.Locale(Phone.Language);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Sensor = 4,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }

        public int VersionCode { get; internal set; }

        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>The app's package name, versionCode and versionName from AndroidManifest.xml.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != AppResources.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }
            var manifest = AppResources.Manifest;
            return new PackageInfo
            {
                PackageName = packageName,
                VersionCode = (int?)manifest.Attribute(AppResources.AndroidNs + "versionCode") ?? 0,
                VersionName = (string)manifest.Attribute(AppResources.AndroidNs + "versionName"),
            };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name)
                : base(name)
            {
            }
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public enum BuildVersionCodes
    {
        Honeycomb = 11,
        IceCreamSandwich = 14,
        Kitkat = 19,
        Lollipop = 21,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The phone runs Android 5.0 (API 21).</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Lollipop;
        }
    }

    public static class SystemClock
    {
        private static readonly Stopwatch SinceBoot = Stopwatch.StartNew();

        /// <summary>Milliseconds since the phone started (here: since the stand-in was loaded).</summary>
        public static long ElapsedRealtime() => SinceBoot.ElapsedMilliseconds;
    }
}

namespace Android.Util
{
    public enum DisplayMetricsDensity
    {
        Low = 120,
        Medium = 160,
        High = 240,
        Xhigh = 320,
    }

    /// <summary>The screen: 480×800 px at medium density (1 dp = 1 px).</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        internal static readonly DisplayMetrics Screen = new DisplayMetrics { DensityDpi = DisplayMetricsDensity.Medium, Density = 1f, WidthPixels = 480, HeightPixels = 800 };

        public DisplayMetricsDensity DensityDpi { get; set; }

        public float Density { get; set; }

        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        internal void SetTo(DisplayMetrics o)
        {
            DensityDpi = o.DensityDpi;
            Density = o.Density;
            WidthPixels = o.WidthPixels;
            HeightPixels = o.HeightPixels;
        }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            // Sp is scaled by Density like Dip in this stub, unlike Android, which uses
            // ScaledDensity (the user's font scale) for Sp, so at Density 1 a 14sp value gives 14
            // px.
            return unit == ComplexUnitType.Px ? value : value * metrics.Density;
        }
    }

    /// <summary>The log: lines go to standard error.</summary>
    public static class Log
    {
        public static int Error(string tag, string msg) => Write("E", tag, msg);

        public static int Info(string tag, string msg) => Write("I", tag, msg);

        private static int Write(string level, string tag, string msg)
        {
            var line = $"{level}/{tag}: {msg}";
            Console.Error.WriteLine(line);
            return line.Length;
        }
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public abstract string Scheme { get; }

        public abstract string Host { get; }

        public static Uri Parse(string uriString) => new StringUri(uriString);

        private sealed class StringUri : Uri
        {
            private readonly string _text;

            public StringUri(string text)
            {
                _text = text;
            }

            public override string Scheme => _text.IndexOf(':') is var i and > 0 ? _text.Substring(0, i) : null;

            public override string Host => global::System.Uri.TryCreate(_text, UriKind.Absolute, out var u) ? u.Host : null;

            public override string ToString() => _text;
        }
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>The phone's network (Phone.Network), null when offline.</summary>
        public NetworkInfo ActiveNetworkInfo => Phone.Network is { } type ? new NetworkInfo(type) : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type)
        {
            Type = type;
        }

        public ConnectivityType Type { get; }

        /// <summary>
        /// Fixed to true; whenever a network is returned here it counts as connected, unlike
        /// Android, where a returned network may still be connecting.
        /// </summary>
        public bool IsConnected => true;
    }
}

namespace Android.Database.Sqlite
{
    /// <summary>The platform's handle of a database file; the app only reads its path.</summary>
    public class SQLiteDatabase : Java.Lang.Object
    {
        internal SQLiteDatabase(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public bool IsOpen { get; private set; } = true;

        public void Close() => IsOpen = false;

        public interface ICursorFactory
        {
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
    }

    public static class ResourceIdManager
    {
        private static bool _updated;

        /// <summary>Lets the app's Resource class copy its ids into the libraries' resource classes, once.</summary>
        public static void UpdateIdValues()
        {
            if (_updated)
            {
                return;
            }
            _updated = true;
            AppResources.ResourceType?.GetMethod("UpdateIdValues")?.Invoke(null, null);
        }
    }
}
