// Stand-in for the SQLite4Unity3d plug-in: it is sqlite-net under another namespace, so its names forward to the sqlite-net-pcl package.
namespace SQLite4Unity3d
{
    public enum SQLiteOpenFlags
    {
        ReadOnly = SQLite.SQLiteOpenFlags.ReadOnly, ReadWrite = SQLite.SQLiteOpenFlags.ReadWrite, Create = SQLite.SQLiteOpenFlags.Create
    }

    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = true) : base(databasePath, (SQLite.SQLiteOpenFlags)openFlags, storeDateTimeAsTicks) { }
    }

    public class PrimaryKeyAttribute : SQLite.PrimaryKeyAttribute { }
}
