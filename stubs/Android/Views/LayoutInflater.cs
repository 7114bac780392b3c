// Stand-in for Android.Views.LayoutInflater (Mono.Android): builds view trees from
// Resources/layout/<name>.xml beside the app assembly. An element names a stand-in view by its
// simple name (TextView, ListView…) or any view by its full class name (case-insensitive, so Java
// package names resolve); views are made with their (Context, IAttributeSet) constructor.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Host;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly ConcurrentDictionary<string, Type> Types = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        private static readonly string[] SimpleNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

        public LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(AppResources.LoadXml(resource, "layout"));
            // When attachToRoot is false the root is not used at all, while Android still uses it
            // to make the inflated view's layout parameters.
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private View Build(XElement element)
        {
            if (element.Name.LocalName == "include")
            {
                var included = Build(AppResources.LoadXml(AppResources.ResolveReference((string)element.Attribute("layout")), "layout"));
                Apply(included, element);
                return included;
            }
            var type = ResolveType(element.Name.LocalName);
            var attrs = new AttributeSet(element);
            // Without a (Context, IAttributeSet) constructor this stub falls back to a (Context)
            // one, while Android's inflater fails on such a view.
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            var view = (View)(ctor != null ? ctor.Invoke(new object[] { Context, attrs }) : Activator.CreateInstance(type, Context));
            Apply(view, element);
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(Build(child));
            }
            return view;
        }

        private static Type ResolveType(string name)
        {
            return Types.GetOrAdd(name, n =>
            {
                var candidates = n.Contains('.') ? new[] { n } : SimpleNamespaces.Select(ns => ns + n).ToArray();
                var found = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic)
                    .SelectMany(a => a.GetTypes())
                    .FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && candidates.Any(c => string.Equals(t.FullName, c, StringComparison.OrdinalIgnoreCase)));
                return found ?? throw new InvalidOperationException("Binary XML: Error inflating class " + n);
            });
        }

        /// <summary>The attributes the stand-in keeps: id, text, hint, visibility, checked, enabled, images, orientation.</summary>
        private static void Apply(View view, XElement element)
        {
            string Attr(string name) => (string)element.Attribute(AppResources.AndroidNs + name);

            if (Attr("id") is { } id)
            {
                view.Id = AppResources.ResolveReference(id);
            }
            if (Attr("visibility") is { } visibility)
            {
                view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            }
            if (Attr("enabled") is { } enabled)
            {
                view.Enabled = enabled == "true";
            }
            if (Attr("background") is { } background)
            {
                view.BackgroundResource = AppResources.ResolveReference(background);
            }
            switch (view)
            {
                case TextView text:
                    if (Attr("text") is { } value)
                    {
                        text.Text = AppResources.ResolveText(value);
                    }
                    if (Attr("hint") is { } hint)
                    {
                        text.Hint = AppResources.ResolveText(hint);
                    }
                    if (view is CompoundButton button && Attr("checked") is { } isChecked)
                    {
                        button.Checked = isChecked == "true";
                    }
                    break;
                case ImageView image when Attr("src") is { } src:
                    image.SetImageResource(AppResources.ResolveReference(src));
                    break;
                case LinearLayout linear when Attr("orientation") is { } orientation:
                    linear.Orientation = orientation == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
                    break;
            }
        }

        private sealed class AttributeSet : IAttributeSet
        {
            private readonly XElement _element;

            public AttributeSet(XElement element)
            {
                _element = element;
            }

            public int AttributeCount => _element.Attributes().Count();

            public string GetAttributeValue(string namespaceUri, string name) => (string)_element.Attribute(XName.Get(name, namespaceUri ?? ""));
        }
    }
}

namespace Android.Util
{
    /// <summary>The XML attributes a view is inflated with.</summary>
    public interface IAttributeSet
    {
        int AttributeCount { get; }

        string GetAttributeValue(string namespaceUri, string name);
    }
}
