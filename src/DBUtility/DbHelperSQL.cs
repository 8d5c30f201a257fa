using System.Data;
using System.Data.SqlClient;

namespace DBUtility
{
    /// <summary>
    /// SQL Server 数据访问（账套数据库）
    /// </summary>
    public static class DbHelperSQL
    {
        #region 连接字符串
        /// <summary>
        /// 当前账套，用于读取和写入版本
        /// </summary>
        public static string connectionString;
        /// <summary>
        /// 登陆数据库，用于列出数据库
        /// </summary>
        public static string connectionStringtext;
        /// <summary>
        /// 登陆数据库，用于创建数据库
        /// </summary>
        public static string connectionStringtextSqlNew;
        /// <summary>
        /// 所选账套
        /// </summary>
        public static string connectionStringtextSqlZT;

        /// <summary>
        /// 登陆服务器的连接，name 为应用程序名称
        /// </summary>
        public static string GetConnectionStringtext(string name, string server, string user, string pwd)
        {
            // The builder quotes values containing ';' or '=', so a password cannot add extra
            // keys. Login is by user and password, and no database is selected.
            return new SqlConnectionStringBuilder { DataSource = server, UserID = user, Password = pwd, ApplicationName = name }.ConnectionString;
        }

        /// <summary>
        /// 账套的连接：1 服务器，3 数据库，5 用户，7 密码
        /// </summary>
        public static string GetConnectionStringtextSql(string[] values)
        {
            // Only indexes 1, 3, 5 and 7 are read, so the array needs at least 8 elements; the
            // even slots are ignored.
            return new SqlConnectionStringBuilder { DataSource = values[1], InitialCatalog = values[3], UserID = values[5], Password = values[7] }.ConnectionString;
        }
        #endregion

        #region 执行
        public static DataTable Query(string connection, string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(connection))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                // An empty params array adds no parameters.
                cmd.Parameters.AddRange(parameters);
                conn.Open();
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    // All rows are copied out before the reader, command and connection are
                    // disposed.
                    return ToDataTable(reader);
                }
            }
        }

        public static int ExecuteSql(string connection, string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(connection))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                conn.Open();
                // With default NOCOUNT, a batch returns the total rows affected by all of its
                // statements.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 读出的每一列都作为文本
        /// </summary>
        internal static DataTable ToDataTable(IDataReader reader)
        {
            // Columns are added without a type, so they are strings, and each value is converted
            // to text as the row is added.
            DataTable dt = new DataTable();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                // Duplicate column names in the result throw DuplicateNameException.
                dt.Columns.Add(reader.GetName(i));
            }
            while (reader.Read())
            {
                object[] values = new object[reader.FieldCount];
                reader.GetValues(values);
                dt.Rows.Add(values);
            }
            return dt;
        }
        #endregion
    }
}
