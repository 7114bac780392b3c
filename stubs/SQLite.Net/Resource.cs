// Stands in for the resource id table of SQLite.Net.Platform.XamarinAndroid, which the app's
// generated Resource.Designer.cs fills with its own ids.
namespace SQLite.Net.Platform.XamarinAndroid
{
    public partial class Resource
    {
        public class String
        {
            public static int ApplicationName;
            public static int Hello;
        }
    }
}
