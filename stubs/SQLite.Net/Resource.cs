// Stands in for the resource id table of SQLite.Net.Platform.XamarinAndroid, which the app's
// generated Resource.Designer.cs fills with its own ids. Resource is a namespace here, not a
// class, so that a `using SQLite.Net.Platform.XamarinAndroid;` in the app does not hide the app's
// own Resource class.
namespace SQLite.Net.Platform.XamarinAndroid.Resource
{
    public static class String
    {
        public static int ApplicationName;
        public static int Hello;
    }
}
