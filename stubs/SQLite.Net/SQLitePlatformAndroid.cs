// Stands in for SQLite.Net.Platform.XamarinAndroid.SQLitePlatformAndroid: opens the database
// through sqlite-net-pcl and its bundled native SQLite.
using SQLite.Net.Interop;

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroid : ISQLitePlatform
    {
        public SQLite.SQLiteConnection Open(SQLite.SQLiteConnectionString connectionString)
        {
            return new SQLite.SQLiteConnection(connectionString);
        }
    }
}
