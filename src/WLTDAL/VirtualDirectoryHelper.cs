using System.Data;
using System.Linq;
using DBUtility;
using Microsoft.Data.Sqlite;
using WLTServer.Core.Helper;
using WLTServer.Model;

namespace WLTDAL
{
    /// <summary>
    /// 虚拟目录记录，加密保存在 WebAdm.db，每个虚拟目录名称一条
    /// </summary>
    public class VirtualDirectoryHelper
    {
        /// <summary>
        /// Order must match the values array in InsertOrUpdate, index for index; each column also
        /// names its parameter as "@" plus the column.
        /// </summary>
        private static readonly string[] Columns = { "VirtualName", "PhysicalPath", "CorporateName", "put", "Domain", "Remark", "Object2", "IISServicesName", "RunTimeName", "MachineName" };

        private readonly DESEncrypt des = new DESEncrypt();

        public int InsertOrUpdate(IISModel model)
        {
            string[] values = { model.VirtualName, model.PhysicalPath, model.CorporateName, model.put, model.Domain, model.Remark, model.Object2, model.IISServicesName, model.RunTimeName, model.MachineName };
            SqliteParameter[] parameters = new SqliteParameter[Columns.Length + 1];
            for (int i = 0; i < Columns.Length; i++)
            {
                parameters[i] = new SqliteParameter("@" + Columns[i], des.Encrypt(values[i], DESEncrypt.DataKey));
            }
            // SiteKey is stored unencrypted so GetSitesList_Different can match it exactly.
            // Example: server "server1", product "WebAdm" gives "-1server1WebAdm".
            parameters[Columns.Length] = new SqliteParameter("@SiteKey", "-1" + model.sqlserver + PublicClass.ProductName);

            // Matching is on the encrypted VirtualName, so equal names must encrypt alike. An
            // existing name is updated, which keeps one record per name.
            string sql = Count(model.VirtualName) > 0
                ? "update VirtualDirectory set SiteKey = @SiteKey, " + string.Join(", ", Columns.Select(c => c + " = @" + c)) + " where VirtualName = @VirtualName"
                : "insert into VirtualDirectory (SiteKey, " + string.Join(", ", Columns) + ") values (@SiteKey, @" + string.Join(", @", Columns) + ")";
            return DbHelperSQLite.ExecuteSql(sql, parameters);
        }

        public int Count(string virtualName)
        {
            DataTable dt = DbHelperSQLite.Query("select count(*) from VirtualDirectory where VirtualName = @VirtualName",
                new SqliteParameter("@VirtualName", des.Encrypt(virtualName, DESEncrypt.DataKey)));
            // count(*) always yields one row, so Rows[0] exists even when nothing matches.
            return int.Parse(dt.Rows[0][0].ToString());
        }

        /// <summary>
        /// 一个服务器与产品下的站点，值仍是加密的（用 DESEncrypt.DataTableDecrypt 解密）
        /// </summary>
        public DataSet GetSitesList_Different(string key)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(DbHelperSQLite.Query("select Domain as IISSiteName, VirtualName, IISServicesName, RunTimeName, PhysicalPath as PathWayName, MachineName," +
                " PhysicalPath, CorporateName, put, Domain, Remark, Object2 from VirtualDirectory where SiteKey = @SiteKey", new SqliteParameter("@SiteKey", key)));
            return ds;
        }
    }
}
