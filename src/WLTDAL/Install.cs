using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using DBUtility;

namespace WLTDAL
{
    /// <summary>
    /// 账套数据库的版本信息（表 IISAdminInfo，13行，第3行 &lt;DIR&gt; 为系统版本，第8行 DIR 为版本序号）
    /// </summary>
    public class Install
    {
        public DataTable GetIISAdminInfo()
        {
            // Reads from the current account set. Ordering by Id makes a row's index equal its Id.
            return DbHelperSQL.Query(DbHelperSQL.connectionString, "select Path, [File Version] from IISAdminInfo order by Id");
        }

        /// <summary>
        /// 写入账套数据库的版本
        /// </summary>
        public bool UpdateIISAdminInfo(string connection, string serVer, string serEdition)
        {
            // Creates the table if it is missing, then replaces all rows with Id 0 to 12. Id 3
            // gets Path '<DIR>' with serVer, Id 8 gets 'DIR' with serEdition, and the rest are
            // empty. The batch has no transaction. Because its count includes the 13 inserts, a
            // batch that completes returns true.
            return DbHelperSQL.ExecuteSql(connection,
                "if object_id(N'IISAdminInfo') is null create table IISAdminInfo (Id int primary key, Path nvarchar(260), [File Version] nvarchar(50));" +
                " delete from IISAdminInfo; declare @i int = 0;" +
                " while @i < 13 begin" +
                " insert into IISAdminInfo (Id, Path, [File Version]) values (@i, case @i when 3 then N'<DIR>' when 8 then N'DIR' else N'' end," +
                " case @i when 3 then @SerVer when 8 then @SerEdition else N'' end); set @i = @i + 1; end",
                new SqlParameter("@SerVer", serVer), new SqlParameter("@SerEdition", serEdition)) > 0;
        }
    }

    /// <summary>
    /// 站点的 Web.config
    /// </summary>
    public class InstallData
    {
        /// <summary>
        /// 把加密的数据库连接和系统版本写入 path\Web.config 的 appSettings；没有文件时新建，已有的键只更新
        /// </summary>
        public bool WriteWebConfig(string path, string connection, string serVer)
        {
            // Returns false only when the folder does not exist.
            if (!Directory.Exists(path))
            {
                return false;
            }
            string file = Path.Combine(path, "Web.config");
            XmlDocument doc = new XmlDocument();
            if (File.Exists(file))
            {
                doc.Load(file);
            }
            else
            {
                // A new file starts with just the root and an empty appSettings.
                doc.LoadXml("<configuration><appSettings /></configuration>");
            }
            XmlElement appSettings = (XmlElement)doc.SelectSingleNode("/configuration/appSettings");
            if (appSettings == null)
            {
                // If the file has no appSettings, one is appended under the root element.
                appSettings = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement("appSettings"));
            }
            SetAppSetting(appSettings, "ConnectionString", connection);
            SetAppSetting(appSettings, "SerVer", serVer);
            // Overwrites the whole file. Whitespace formatting is not kept because
            // PreserveWhitespace is off.
            doc.Save(file);
            return true;
        }

        private static void SetAppSetting(XmlElement appSettings, string key, string value)
        {
            // The key is placed in single quotes inside the XPath. Only the first matching add
            // element is updated.
            XmlElement add = (XmlElement)appSettings.SelectSingleNode("add[@key='" + key + "']");
            if (add == null)
            {
                add = (XmlElement)appSettings.AppendChild(appSettings.OwnerDocument.CreateElement("add"));
                add.SetAttribute("key", key);
            }
            add.SetAttribute("value", value);
        }
    }
}
