using System.Data;
using System.Data.SqlClient;
using DBUtility;
using Microsoft.Data.Sqlite;
using WLTServer.Core.Helper;

namespace WLTDAL
{
    /// <summary>
    /// 账套设置：SQL Server 上的账套数据库，WebAdm.db 中的账套记录
    /// </summary>
    public class SetIntercalate
    {
        #region 账套数据库（SQL Server）
        /// <summary>
        /// 服务器上的数据库，第3列为名称：先一个空行，再是用户数据库，最后是4个系统数据库
        /// </summary>
        public DataTable SelectDateBase()
        {
            // A placeholder row (database_id 0, empty name) sorts first, then user databases (id >
            // 4), then system databases 1 to 4, each group by name. Name is the column at index 3.
            return DbHelperSQL.Query(DbHelperSQL.connectionStringtext,
                "select * from (select 0 as database_id, cast(null as datetime) as create_date, cast(null as nvarchar(60)) as state_desc, N'' as name" +
                " union all select database_id, create_date, state_desc, name from sys.databases) t" +
                " order by case when database_id = 0 then 0 when database_id > 4 then 1 else 2 end, name");
        }

        /// <summary>
        /// 账套的版本序号（IISAdminInfo 中 DIR 行）
        /// </summary>
        public string GetEdition(string db)
        {
            // Copies the selected account-set connection and replaces only the database name.
            string connection = new SqlConnectionStringBuilder(DbHelperSQL.connectionStringtextSqlZT) { InitialCatalog = db }.ConnectionString;
            // Matches Path exactly 'DIR', so the '<DIR>' row with Id 3 is not returned.
            DataTable dt = DbHelperSQL.Query(connection, "select [File Version] from IISAdminInfo where Path = @Path", new SqlParameter("@Path", "DIR"));
            // Returns "" when there is no DIR row. Throws when the database has no IISAdminInfo
            // table.
            return dt.Rows.Count > 0 ? dt.Rows[0][0].ToString().Trim() : "";
        }

        /// <summary>
        /// 在数据库 PublicClass.SqlDbs 上执行查询
        /// </summary>
        public DataTable gettestdata(string sql)
        {
            // Only positions 1, 3, 5 and 7 are read by GetConnectionStringtextSql. The empty slots
            // hold places.
            string[] values = { "", PublicClass.SqlServer, "", PublicClass.SqlDbs, "", PublicClass.SqlUser, "", PublicClass.SqlPwd };
            return DbHelperSQL.Query(DbHelperSQL.GetConnectionStringtextSql(values), sql);
        }
        #endregion

        #region 授权版本
        public DataTable SelectInfo(string whereText)
        {
            // whereText is appended verbatim, so it must be a complete condition. An empty string
            // leaves a bare WHERE, and the query fails.
            return DbHelperSQLite.Query("select VersionsCode, VersionsName, filedvalue from ZTAccessEdition where " + whereText);
        }
        #endregion

        #region 账套记录（WebAdm.db）
        public bool UploadZhangtaoInfo(string ZTCode, string ZTName, string EditionTypeVlues, string EditionName, string ShowEditionName, string dbs, string VirtualName)
        {
            // IsMonthEnd 0 marks an ordinary account set.
            return Upload(ZTCode, ZTName, EditionTypeVlues, EditionName, ShowEditionName, dbs, VirtualName, 0);
        }

        /// <summary>
        /// 月结账套
        /// </summary>
        public bool UploadyuejiezhangtaoInfo(string ZTCode, string ZTName, string EditionTypeVlues, string EditionName, string ShowEditionName, string dbs, string VirtualName)
        {
            // IsMonthEnd 1 marks a month-end account set.
            return Upload(ZTCode, ZTName, EditionTypeVlues, EditionName, ShowEditionName, dbs, VirtualName, 1);
        }

        /// <summary>
        /// 账套以当前的服务器和登录写入
        /// </summary>
        private bool Upload(string ZTCode, string ZTName, string EditionTypeVlues, string EditionName, string ShowEditionName, string dbs, string VirtualName, int IsMonthEnd)
        {
            // StartAppName is given the same value as VirtualName. StartAppFileName and
            // StartAppFileShortcut stay null until SubmitAppsInfo. Server, login, password and
            // path are taken from PublicClass at call time. Nothing prevents duplicates, so each
            // call inserts a new row.
            return DbHelperSQLite.ExecuteSql("insert into AccountSet (ZTCode, ZTName, EditionType, EditionName, ShowEditionName, DataBaseName, VirtualName," +
                " IsMonthEnd, ServerName, LoginName, LoginPassWord, StartAppFilePath, StartAppName) values (@ZTCode, @ZTName, @EditionType, @EditionName," +
                " @ShowEditionName, @DataBaseName, @VirtualName, @IsMonthEnd, @ServerName, @LoginName, @LoginPassWord, @StartAppFilePath, @VirtualName)",
                new SqliteParameter("@ZTCode", ZTCode), new SqliteParameter("@ZTName", ZTName), new SqliteParameter("@EditionType", EditionTypeVlues),
                new SqliteParameter("@EditionName", EditionName), new SqliteParameter("@ShowEditionName", ShowEditionName),
                new SqliteParameter("@DataBaseName", dbs), new SqliteParameter("@VirtualName", VirtualName), new SqliteParameter("@IsMonthEnd", IsMonthEnd),
                new SqliteParameter("@ServerName", PublicClass.SqlServer), new SqliteParameter("@LoginName", PublicClass.SqlUser),
                new SqliteParameter("@LoginPassWord", PublicClass.SqlPwd), new SqliteParameter("@StartAppFilePath", PublicClass.Path)) > 0;
        }

        /// <summary>
        /// 账套列表；code 为空时不按编号筛选，isManager 时列出所有虚拟目录的账套
        /// </summary>
        public DataTable GetAccountSetListData(string code, string virtualName, bool isManager)
        {
            // A null or empty code disables the ZTCode filter. A null virtualName becomes DBNull,
            // which never equals VirtualName, so only isManager returns rows in that case.
            return DbHelperSQLite.Query("select ServerName, LoginName, LoginPassWord, EditionName, DataBaseName, StartAppFilePath, StartAppName from AccountSet" +
                " where (@ZTCode = '' or ZTCode = @ZTCode) and (@IsManager = 1 or VirtualName = @VirtualName)",
                new SqliteParameter("@ZTCode", code ?? ""), new SqliteParameter("@IsManager", isManager ? 1 : 0), new SqliteParameter("@VirtualName", virtualName));
        }

        public int SubmitAppsInfo(string ServerName, string LoginName, string StartAppFileName, string EditionName, string LoginPassWord, string DataBaseName, string StartAppFileShortcut)
        {
            // Updates every row with this DataBaseName, whatever its server. Returns the number of
            // rows changed, which is 0 when none match.
            return DbHelperSQLite.ExecuteSql("update AccountSet set ServerName = @ServerName, LoginName = @LoginName, StartAppFileName = @StartAppFileName," +
                " EditionName = @EditionName, LoginPassWord = @LoginPassWord, StartAppFileShortcut = @StartAppFileShortcut where DataBaseName = @DataBaseName",
                new SqliteParameter("@ServerName", ServerName), new SqliteParameter("@LoginName", LoginName), new SqliteParameter("@StartAppFileName", StartAppFileName),
                new SqliteParameter("@EditionName", EditionName), new SqliteParameter("@LoginPassWord", LoginPassWord),
                new SqliteParameter("@StartAppFileShortcut", StartAppFileShortcut), new SqliteParameter("@DataBaseName", DataBaseName));
        }

        public bool DeleteAccountSet(string ServerName, string DataBaseName, string StartAppName)
        {
            // All three values must match. Returns false when nothing was deleted.
            return DbHelperSQLite.ExecuteSql("delete from AccountSet where ServerName = @ServerName and DataBaseName = @DataBaseName and StartAppName = @StartAppName",
                new SqliteParameter("@ServerName", ServerName), new SqliteParameter("@DataBaseName", DataBaseName), new SqliteParameter("@StartAppName", StartAppName)) > 0;
        }

        /// <summary>
        /// 虚拟目录改名：账套记录和加密保存的虚拟目录记录
        /// </summary>
        public bool UpdateVirtualName(string oldName, string newName)
        {
            // AccountSet stores names as plain text, while VirtualDirectory stores them encrypted.
            // Because the key and IV are fixed, encrypting oldName reproduces the stored value.
            DESEncrypt des = new DESEncrypt();
            // StartAppName changes too, matching Upload, which stores the virtual name there.
            int count = DbHelperSQLite.ExecuteSql("update AccountSet set VirtualName = @New, StartAppName = @New where VirtualName = @Old",
                new SqliteParameter("@New", newName), new SqliteParameter("@Old", oldName));
            count += DbHelperSQLite.ExecuteSql("update VirtualDirectory set VirtualName = @New where VirtualName = @Old",
                new SqliteParameter("@New", des.Encrypt(newName, DESEncrypt.DataKey)), new SqliteParameter("@Old", des.Encrypt(oldName, DESEncrypt.DataKey)));
            // The two updates are not in one transaction. Returns true if either one changed a
            // row.
            return count > 0;
        }
        #endregion
    }
}
