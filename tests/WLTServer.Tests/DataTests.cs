using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Xml;
using DBUtility;
using Microsoft.Data.Sqlite;
using WLTDAL;
using WLTServer.Core.Helper;
using WLTServer.Model;
using WLTServer.ViewModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WLTServer.Tests
{
    public class DataTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so every test gets its own empty WebAdm.db folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "WebAdmTest" + Guid.NewGuid().ToString("N"));

        public DataTests()
        {
            Directory.CreateDirectory(folder);
            // The connection string and PublicClass values are static and shared, which is why
            // test parallelization is disabled for the assembly.
            DbHelperSQLite.connectionString = DbHelperSQLite.GetConnectionString("WebAdm", folder);
            PublicClass.SqlServer = "server1";
            PublicClass.SqlUser = "sa";
            PublicClass.SqlPwd = "pwd";
            PublicClass.Path = @"D:\web\shop";
            PublicClass.ProductName = "WebAdm";
        }

        public void Dispose()
        {
            // Pooled connections keep the database file open, and the folder could not be deleted
            // while they do.
            SqliteConnection.ClearAllPools();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AccountSetsUploadedRenamedAndDeleted()
        {
            SetIntercalate dal = new SetIntercalate();
            Assert.True(dal.UploadZhangtaoInfo("db1", "总部", "1", "V1", "标准版", "db1", "shop"));
            Assert.True(dal.UploadyuejiezhangtaoInfo("db2", "分部", "月结账套", "V2", "月结版", "db2", "other"));

            // With true the app name does not filter: "nothing" still returns both rows.
            DataTable all = dal.GetAccountSetListData("", "nothing", true);
            Assert.Equal(2, all.Rows.Count);
            // Server, login and path come from PublicClass as set in the constructor, not from the
            // upload arguments.
            Assert.Equal("server1", all.Rows[0]["ServerName"]);
            Assert.Equal("sa", all.Rows[0]["LoginName"]);
            Assert.Equal(@"D:\web\shop", all.Rows[0]["StartAppFilePath"]);
            Assert.Equal("shop", all.Rows[0]["StartAppName"]);

            DataTable shop = dal.GetAccountSetListData("", "shop", false);
            Assert.Single(shop.Rows);
            Assert.Equal("db1", shop.Rows[0]["DataBaseName"]);
            Assert.Single(dal.GetAccountSetListData("db2", "", true).Rows);

            Assert.True(dal.UpdateVirtualName("shop", "shop2"));
            Assert.Empty(dal.GetAccountSetListData("", "shop", false).Rows);
            Assert.Equal("shop2", dal.GetAccountSetListData("", "shop2", false).Rows[0]["StartAppName"]);
            // Renaming a name that has no rows returns false.
            Assert.False(dal.UpdateVirtualName("missing", "x"));

            Assert.Equal(1, dal.SubmitAppsInfo("server2", "u", "app", "V9", "p", "db2", "lnk"));
            Assert.Equal("V9", dal.GetAccountSetListData("db2", "", true).Rows[0]["EditionName"]);

            Assert.True(dal.DeleteAccountSet("server1", "db1", "shop2"));
            // The row is already gone, so a second delete reports false.
            Assert.False(dal.DeleteAccountSet("server1", "db1", "shop2"));
            Assert.Single(dal.GetAccountSetListData("", "", true).Rows);
        }

        [Fact]
        public void VirtualDirectoryIsOneEncryptedRecordPerName()
        {
            VirtualDirectoryHelper helper = new VirtualDirectoryHelper();
            // Same key InsertOrUpdate builds: "-1" plus the server plus the product name.
            string key = "-1" + "server1" + "WebAdm";
            helper.InsertOrUpdate(new IISModel { sqlserver = "server1", VirtualName = "shop", PhysicalPath = @"D:\shop", CorporateName = "甲公司", Domain = "Default Web Site" });
            // The same name again updates the existing row; one row is affected.
            Assert.Equal(1, helper.InsertOrUpdate(new IISModel { sqlserver = "server1", VirtualName = "shop", PhysicalPath = @"E:\shop", CorporateName = "乙公司", Domain = "Default Web Site" }));
            // Stored under another server, so it must not appear in the list for key.
            helper.InsertOrUpdate(new IISModel { sqlserver = "server9", VirtualName = "crm", PhysicalPath = @"D:\crm" });

            Assert.Equal(1, helper.Count("shop"));
            Assert.Equal(0, helper.Count("none"));

            DataTable raw = helper.GetSitesList_Different(key).Tables[0];
            Assert.Single(raw.Rows);
            // Values come back still encrypted.
            Assert.NotEqual("shop", raw.Rows[0]["VirtualName"]);

            DataTable dt = DESEncrypt.DataTableDecrypt(raw);
            Assert.Equal("shop", dt.Rows[0]["VirtualName"]);
            Assert.Equal("乙公司", dt.Rows[0]["CorporateName"]);
            // PathWayName is PhysicalPath under another name and holds the later value.
            Assert.Equal(@"E:\shop", dt.Rows[0]["PathWayName"]);
            Assert.Equal("Default Web Site", dt.Rows[0]["IISSiteName"]);

            // 改名后再保存，仍是同一条记录
            Assert.True(new SetIntercalate().UpdateVirtualName("shop", "shop2"));
            // Renaming through SetIntercalate also moves the VirtualDirectory record.
            Assert.Equal(0, helper.Count("shop"));
            Assert.Equal(1, helper.Count("shop2"));
        }

        [Fact]
        public void SiteListThatCannotBeReadIsNotReportedAsLoaded()
        {
            // WebAdm.db 所在的文件夹不存在，站点列表读取失败
            DbHelperSQLite.connectionString = DbHelperSQLite.GetConnectionString("WebAdm", Path.Combine(folder, "missing"));
            // 构造函数在后台加载列表，这里只调用 OptVirtualDirectory
            AccountSetViewModel vm = (AccountSetViewModel)FormatterServices.GetUninitializedObject(typeof(AccountSetViewModel));
            Assert.False(vm.OptVirtualDirectory());
        }

        [Fact]
        public void SelectInfoFiltersAuthorizedVersions()
        {
            // No column list, so the table must have exactly these three columns in this order.
            DbHelperSQLite.ExecuteSql("insert into ZTAccessEdition values ('A', '标准版', '1'), ('B', '专业版', '2'), ('C', '集团版', '2')");
            // The format yields filedvalue='2', which two of the three rows carry.
            DataTable dt = new SetIntercalate().SelectInfo(string.Format("filedvalue='{0}{1}", "2", "'"));
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("B", dt.Rows[0]["VersionsCode"]);
            Assert.Equal("专业版", dt.Rows[0]["VersionsName"]);
        }

        [Fact]
        public void WebConfigIsCreatedThenUpdated()
        {
            DESEncrypt des = new DESEncrypt();
            // SetComplex pairs the array into key=value parts joined by ';', as the next assert
            // shows.
            string connection = des.Encrypt(NodeSelectHelper.SetComplex(new[] { "Server", "s1", "uid", "sa", "pwd", "p" }), "YOUR_DES_KEY");
            Assert.Equal("Server=s1;uid=sa;pwd=p", des.Decrypt(connection, "YOUR_DES_KEY"));

            InstallData installData = new InstallData();
            Assert.True(PathHelper.ModifyWebConfigAboutDataBaseConfig(installData, folder, connection, "1.0"));
            // The second call replaces the values instead of adding nodes, leaving two add
            // entries.
            Assert.True(PathHelper.ModifyWebConfigAboutDataBaseConfig(installData, folder, "new", "2.0"));
            // A missing folder gives false rather than an exception.
            Assert.False(installData.WriteWebConfig(Path.Combine(folder, "missing"), "x", "1.0"));

            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(folder, "Web.config"));
            XmlNodeList adds = doc.SelectNodes("/configuration/appSettings/add");
            Assert.Equal(2, adds.Count);
            Assert.Equal("new", doc.SelectSingleNode("//add[@key='ConnectionString']/@value").Value);
            Assert.Equal("2.0", doc.SelectSingleNode("//add[@key='SerVer']/@value").Value);
        }

        [Fact]
        public void DesWithAnotherKeyFailsToDecrypt()
        {
            DESEncrypt des = new DESEncrypt();
            string text = des.Encrypt("server=.;uid=sa;pwd=密码", "YOUR_DES_KEY");
            Assert.Equal("server=.;uid=sa;pwd=密码", des.Decrypt(text, "YOUR_DES_KEY"));
            // A wrong key throws instead of returning unreadable text.
            Assert.Throws<CryptographicException>(() => des.Decrypt(text, "OTHER_KEY"));
        }

        [Fact]
        public void AccountSetConnectionTakesOddSlots()
        {
            // Only odd slots are read: 1 server, 3 database, 5 user, 7 password.
            string[] str = { "", "srv", "", "db1", "", "sa", "", "pwd", "" };
            var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(DbHelperSQL.GetConnectionStringtextSql(str));
            Assert.Equal("srv", builder.DataSource);
            Assert.Equal("db1", builder.InitialCatalog);
            Assert.Equal("sa", builder.UserID);
            Assert.Equal("pwd", builder.Password);
        }
    }
}
