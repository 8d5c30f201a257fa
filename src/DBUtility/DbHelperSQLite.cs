using System;
using System.Data;
using System.IO;
using Microsoft.Data.Sqlite;

namespace DBUtility
{
    /// <summary>
    /// 程序自己的 SQLite 数据库（WebAdm.db）：授权版本、账套、虚拟目录
    /// </summary>
    public static class DbHelperSQLite
    {
        /// <summary>
        /// Must be set, for example from GetConnectionString, before any Query or ExecuteSql call.
        /// </summary>
        public static string connectionString;

        /// <summary>
        /// 首次使用时建表
        /// </summary>
        private const string CreateTables =
            "CREATE TABLE IF NOT EXISTS ZTAccessEdition (VersionsCode TEXT, VersionsName TEXT, filedvalue TEXT);" +
            "CREATE TABLE IF NOT EXISTS AccountSet (ZTCode TEXT, ZTName TEXT, EditionType TEXT, EditionName TEXT, ShowEditionName TEXT," +
            " DataBaseName TEXT, VirtualName TEXT, IsMonthEnd INTEGER, ServerName TEXT, LoginName TEXT, LoginPassWord TEXT," +
            " StartAppFilePath TEXT, StartAppName TEXT, StartAppFileName TEXT, StartAppFileShortcut TEXT);" +
            "CREATE TABLE IF NOT EXISTS VirtualDirectory (SiteKey TEXT, VirtualName TEXT, PhysicalPath TEXT, CorporateName TEXT, put TEXT," +
            " Domain TEXT, Remark TEXT, Object2 TEXT, IISServicesName TEXT, RunTimeName TEXT, MachineName TEXT);";

        public static string GetConnectionString(string name, string folder)
        {
            // For example, name "WebAdm" and folder D:\App give D:\App\WebAdm.db.
            return new SqliteConnectionStringBuilder { DataSource = Path.Combine(folder, name + ".db") }.ConnectionString;
        }

        public static DataTable Query(string sql, params SqliteParameter[] parameters)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = Command(conn, sql, parameters))
            using (IDataReader reader = cmd.ExecuteReader())
            {
                // Shares DbHelperSQL.ToDataTable, so every column, IsMonthEnd included, comes back
                // as text.
                return DbHelperSQL.ToDataTable(reader);
            }
        }

        public static int ExecuteSql(string sql, params SqliteParameter[] parameters)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = Command(conn, sql, parameters))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Every call opens a new connection and reruns the table script. The caller owns and
        /// disposes the connection.
        /// </summary>
        private static SqliteConnection Open()
        {
            SqliteConnection conn = new SqliteConnection(connectionString);
            conn.Open();
            using (SqliteCommand cmd = new SqliteCommand(CreateTables, conn))
            {
                cmd.ExecuteNonQuery();
            }
            return conn;
        }

        private static SqliteCommand Command(SqliteConnection conn, string sql, SqliteParameter[] parameters)
        {
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            foreach (SqliteParameter parameter in parameters)
            {
                // Microsoft.Data.Sqlite rejects a parameter whose Value is null, so null becomes
                // DBNull. This changes the caller's parameter objects.
                parameter.Value = parameter.Value ?? DBNull.Value;
                cmd.Parameters.Add(parameter);
            }
            return cmd;
        }
    }
}
