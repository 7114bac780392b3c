// Stands in for SQLite.Net.Interop.ISQLitePlatform of SQLite.Net: the platform that opens
// connections to a database file. Only what MySites.Core.Database needs of it.
using SQLite;

namespace SQLite.Net.Interop
{
    public interface ISQLitePlatform
    {
        SQLiteConnection Open(SQLiteConnectionString connectionString);
    }
}
