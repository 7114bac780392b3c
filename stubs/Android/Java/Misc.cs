// Stand-in for Java.Util, Java.IO, Java.Net and Java.Interop of Mono.Android: what the app names.
using System;

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language)
        {
            Language = language;
        }

        public string Language { get; }
    }
}

namespace Java.IO
{
    public sealed class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }

        public string Path => AbsolutePath;
    }
}

namespace Java.Net
{
    /// <summary>The app imports this namespace without naming a type of it.</summary>
    public sealed class HttpURLConnection
    {
    }
}

namespace Java.Interop
{
    /// <summary>Marks a method exported to Java under its own name.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute()
        {
        }

        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
