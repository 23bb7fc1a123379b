using System.Diagnostics;
using MileLia.Model;
using SQLite;

namespace MileLia.Droid.Database
{
    /// <summary>
    /// Opens the app's SQLite file: its path, the tables the Database class queries, and a debug
    /// listing of the tables.
    /// </summary>
    public static class DatabaseHelper
    {
        const string DATABASE_NAME = "MileLia.db";

        public static string GetDatabasePath()
        {
            return Android.App.Application.Context.GetDatabasePath(DATABASE_NAME).AbsolutePath;
        }

        /// <summary>
        /// CreateTable adds missing tables and columns and leaves existing rows alone, so this runs
        /// on every start.
        /// </summary>
        public static void InitDatabase(SQLiteConnection db)
        {
            db.CreateTable<AuditLog>();
            db.CreateTable<EORModel>();
            db.CreateTable<ErrorCodes>();
            db.CreateTable<ToolModelNumber>();
            db.CreateTable<UserDataModel>();
        }

        public static void ListTableNames(SQLiteConnection db)
        {
            foreach (var table in db.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table'"))
            {
                Debug.WriteLine("Table: " + table);
            }
        }
    }
}
