// Part of the Android stand-in: what aapt and the resource table do on a phone. Resource names and
// ids come from the app's generated Resource class (found by reflection), the values from the
// resource XML copied beside the app assembly (Resources/values*/*.xml, layout/, menu/, xml/) and
// AndroidManifest.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Android.Host
{
    public static class AppResources
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        private static readonly object Gate = new object();
        private static readonly Dictionary<string, string> KindClasses = new Dictionary<string, string>
        {
            ["anim"] = "Animation", ["array"] = "Array", ["attr"] = "Attribute", ["bool"] = "Boolean",
            ["color"] = "Color", ["dimen"] = "Dimension", ["drawable"] = "Drawable", ["id"] = "Id",
            ["integer"] = "Integer", ["layout"] = "Layout", ["menu"] = "Menu", ["string"] = "String",
            ["style"] = "Style", ["xml"] = "Xml", ["mipmap"] = "Mipmap",
        };

        private static Assembly _appAssembly;
        private static Type _resourceType;
        private static Dictionary<int, (string Kind, string Name)> _names;
        private static Dictionary<string, XElement> _values;
        private static XDocument _manifest;

        /// <summary>The app's assembly; found among the loaded assemblies when the host sets none.</summary>
        public static Assembly AppAssembly
        {
            get
            {
                lock (Gate)
                {
                    if (_appAssembly == null)
                    {
                        _appAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => FindResourceType(a) != null);
                    }
                    return _appAssembly;
                }
            }
            set
            {
                lock (Gate)
                {
                    _appAssembly = value;
                    _resourceType = null;
                    _names = null;
                    _values = null;
                    _manifest = null;
                }
            }
        }

        /// <summary>Resources/ beside the app assembly.</summary>
        public static string Directory => Path.Combine(Path.GetDirectoryName(AppAssembly.Location) ?? ".", "Resources");

        public static Type ResourceType
        {
            get
            {
                lock (Gate)
                {
                    return _resourceType ??= AppAssembly == null ? null : FindResourceType(AppAssembly);
                }
            }
        }

        private static Type FindResourceType(Assembly assembly)
        {
            if (assembly.IsDynamic || assembly == typeof(AppResources).Assembly)
            {
                return null;
            }
            try
            {
                return assembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null && t.GetNestedType("Id") != null);
            }
            catch (ReflectionTypeLoadException)
            {
                return null;
            }
        }

        /// <summary>The id of Resource.&lt;Kind&gt;.&lt;name&gt;, 0 when there is none.</summary>
        public static int GetId(string kind, string name)
        {
            if (!KindClasses.TryGetValue(kind, out var className) || ResourceType == null)
            {
                return 0;
            }
            var field = ResourceType.GetNestedType(className)?.GetField(name, BindingFlags.Public | BindingFlags.Static);
            return field != null && field.FieldType == typeof(int) ? (int)field.GetValue(null) : 0;
        }

        /// <summary>The kind ("layout", "id"…) and name of a resource id, null when unknown.</summary>
        public static (string Kind, string Name)? GetName(int id)
        {
            lock (Gate)
            {
                if (_names == null)
                {
                    _names = new Dictionary<int, (string, string)>();
                    foreach (var kind in KindClasses)
                    {
                        var nested = ResourceType?.GetNestedType(kind.Value);
                        if (nested == null)
                        {
                            continue;
                        }
                        foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        {
                            _names[(int)f.GetValue(null)] = (kind.Key, f.Name);
                        }
                    }
                    // Of the framework's own resources, only android:id/list gets a name here. On
                    // Android, every android: resource id has one.
                    _names[global::Android.Resource.Id.List] = ("id", "android:list");
                }
                return _names.TryGetValue(id, out var name) ? name : null;
            }
        }

        public static string NameOf(int id) => GetName(id)?.Name;

        /// <summary>Resolves "@kind/name", "@+id/name" and "@android:id/list" to an id; 0 otherwise.</summary>
        public static int ResolveReference(string value)
        {
            if (string.IsNullOrEmpty(value) || value[0] != '@')
            {
                return 0;
            }
            // Any other "@android:" reference gives 0 here, because kinds such as "android:id" are
            // not in KindClasses. Android resolves any framework reference.
            if (value == "@android:id/list")
            {
                return global::Android.Resource.Id.List;
            }
            var slash = value.IndexOf('/');
            if (slash < 0)
            {
                return 0;
            }
            var kind = value.Substring(1, slash - 1).TrimStart('+');
            return GetId(kind, value.Substring(slash + 1));
        }

        /// <summary>Loads Resources/&lt;folder&gt;/&lt;name of id&gt;.xml; throws NotFound like the real table.</summary>
        public static XElement LoadXml(int id, string folder)
        {
            var name = GetName(id);
            var path = name == null ? null : Path.Combine(Directory, folder, name.Value.Name + ".xml");
            if (path == null || !File.Exists(path))
            {
                throw new global::Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x} ({folder}/{name?.Name}.xml)");
            }
            return XDocument.Load(path).Root;
        }

        /// <summary>A value element (&lt;string&gt;, &lt;string-array&gt;, &lt;color&gt;, &lt;dimen&gt;…) by kind and name.</summary>
        private static XElement FindValue(int id, string kind)
        {
            var name = GetName(id);
            lock (Gate)
            {
                _values ??= LoadValues();
            }
            if (name != null && name.Value.Kind == kind && _values.TryGetValue(kind + "/" + name.Value.Name, out var element))
            {
                return element;
            }
            throw new global::Android.Content.Res.Resources.NotFoundException($"{kind} resource ID #0x{id:x} ({name?.Name})");
        }

        /// <summary>values/*.xml, then values-&lt;language&gt;/*.xml of the phone's locale over them.</summary>
        private static Dictionary<string, XElement> LoadValues()
        {
            var result = new Dictionary<string, XElement>();
            // Only the plain values folder and values-<language> are read here, so folders with
            // other qualifiers (region, night, density, version) are ignored. Android picks the
            // best match among all of them.
            foreach (var folder in new[] { "values", "values-" + Phone.Language })
            {
                var dir = Path.Combine(Directory, folder);
                if (!System.IO.Directory.Exists(dir))
                {
                    continue;
                }
                foreach (var file in System.IO.Directory.GetFiles(dir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                {
                    foreach (var e in XDocument.Load(file).Root.Elements())
                    {
                        var kind = e.Name.LocalName switch
                        {
                            "string-array" or "integer-array" => "array",
                            "item" => (string)e.Attribute("type"),
                            var other => other,
                        };
                        result[kind + "/" + (string)e.Attribute("name")] = e;
                    }
                }
            }
            return result;
        }

        public static string GetString(int id) => Text(FindValue(id, "string"));

        public static string[] GetStringArray(int id) => FindValue(id, "array").Elements("item").Select(Text).ToArray();

        public static int GetColor(int id) => ParseColor(Resolve(FindValue(id, "color").Value.Trim(), "color"));

        public static float GetDimension(int id, float density)
        {
            var text = FindValue(id, "dimen").Value.Trim();
            var unit = new string(text.SkipWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            var number = float.Parse(text.Substring(0, text.Length - unit.Length), CultureInfo.InvariantCulture);
            // Here, sp is scaled by the density alone, like dp, and pt, in and mm come back as
            // their bare number. Android scales sp by the density times the user's font scale, and
            // converts pt, in and mm by the screen's dpi.
            return unit is "dp" or "dip" or "sp" ? number * density : number;
        }

        /// <summary>A text attribute or element: a literal, or "@string/x".</summary>
        public static string ResolveText(string value) => value != null && value.StartsWith("@string/", StringComparison.Ordinal) ? GetString(ResolveReference(value)) : value;

        private static string Resolve(string value, string kind)
        {
            var id = value.StartsWith("@" + kind + "/", StringComparison.Ordinal) ? ResolveReference(value) : 0;
            // Only one level of "@color/x" is followed here, so a color whose value is itself
            // another reference reaches ParseColor as that text. Android resolves a chain of
            // references down to the final color.
            return id != 0 ? FindValue(id, kind).Value.Trim() : value;
        }

        /// <summary>#RGB, #ARGB, #RRGGBB or #AARRGGBB to ARGB.</summary>
        public static int ParseColor(string value)
        {
            var hex = value.TrimStart('#');
            if (hex.Length is 3 or 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            var argb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return (int)(hex.Length == 6 ? argb | 0xFF000000 : argb);
        }

        /// <summary>Android's string unescaping: quotes, \' \" \n \t \\ and \uXXXX; "@string/x" aliases.</summary>
        private static string Text(XElement element)
        {
            var raw = string.Concat(element.Nodes().Select(n => n is XText t ? t.Value : ((XElement)n).Value));
            if (raw.StartsWith("@string/", StringComparison.Ordinal))
            {
                return ResolveText(raw.Trim());
            }
            var sb = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < raw.Length; i++)
            {
                var c = raw[i];
                if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (c == '\\' && i + 1 < raw.Length)
                {
                    var n = raw[++i];
                    if (n == 'u' && i + 4 < raw.Length)
                    {
                        sb.Append((char)int.Parse(raw.Substring(i + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        i += 4;
                    }
                    else
                    {
                        sb.Append(n switch { 'n' => '\n', 't' => '\t', _ => n });
                    }
                }
                else if (!quoted && char.IsWhiteSpace(c))
                {
                    if (sb.Length > 0 && sb[sb.Length - 1] != ' ')
                    {
                        sb.Append(' ');
                    }
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString().Trim(' ');
        }

        /// <summary>AndroidManifest.xml beside the app assembly.</summary>
        public static XElement Manifest
        {
            get
            {
                lock (Gate)
                {
                    if (_manifest == null)
                    {
                        var path = Path.Combine(Path.GetDirectoryName(AppAssembly.Location) ?? ".", "AndroidManifest.xml");
                        _manifest = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("manifest"));
                    }
                    return _manifest.Root;
                }
            }
        }

        public static string PackageName => (string)Manifest.Attribute("package") ?? AppAssembly?.GetName().Name?.ToLowerInvariant();
    }
}
