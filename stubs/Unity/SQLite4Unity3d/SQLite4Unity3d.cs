// Stand-in for the SQLite4Unity3d plug-in: it is sqlite-net under another namespace, so its names forward to the sqlite-net-pcl package.
namespace SQLite4Unity3d
{
    public enum SQLiteOpenFlags
    {
        ReadWrite = SQLite.SQLiteOpenFlags.ReadWrite, Create = SQLite.SQLiteOpenFlags.Create
    }

    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = true) : base(databasePath, (SQLite.SQLiteOpenFlags)openFlags, storeDateTimeAsTicks) { }

        // sqlite-net knows only its own [PrimaryKey]; the property that this one marks is named Id, which sqlite-net takes as the key when told to.
        public new SQLite.CreateTableResult CreateTable<T>(SQLite.CreateFlags createFlags = SQLite.CreateFlags.ImplicitPK) { return base.CreateTable<T>(createFlags); }
    }

    public class PrimaryKeyAttribute : SQLite.PrimaryKeyAttribute { }
}
