using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using DBUtility;
using WLTServer.Command;
using WLTServer.Core.Helper;

namespace WLTServer.View
{
    /// <summary>
    /// PageDBConfig.xaml 的交互逻辑
    /// </summary>
    public partial class PageDBConfig : Page
    {
        public PageDBConfig()
        {
            InitializeComponent();
            // Shows the values currently held in PublicClass.
            txtServer.Text = PublicClass.SqlServer;
            txtUser.Text = PublicClass.SqlUser;
            txtPwd.Password = PublicClass.SqlPwd;
        }

        #region 保存数据库配置
        /// <summary>
        /// 先试连接，成功后写入 PublicClass 和配置文件
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            string server = txtServer.Text.Trim();
            // The password is not trimmed, so its spaces count. An empty user is allowed.
            string user = txtUser.Text.Trim();
            if (server.Length == 0)
            {
                MessageBox.Show("服务器不能为空!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            try
            {
                // The connection is opened only to test it, then closed. "WebAdm" is the
                // application name the server sees.
                using (SqlConnection conn = new SqlConnection(DbHelperSQL.GetConnectionStringtext("WebAdm", server, user, txtPwd.Password)))
                {
                    conn.Open();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("数据库连接失败!" + ex.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Reached only after a successful test, so settings that fail never reach PublicClass
            // or the file.
            PublicClass.SqlServer = server;
            PublicClass.SqlUser = user;
            PublicClass.SqlPwd = txtPwd.Password;
            KeyValueConfigurationCollection settings = ConfigManager.Configuration.AppSettings.Settings;
            // These keys must already exist in appSettings. The indexer returns null for a missing
            // key, and setting Value then throws.
            settings["SqlServer"].Value = server;
            settings["SqlUser"].Value = user;
            settings["SqlPwd"].Value = txtPwd.Password;
            // Modified writes back only what has changed.
            ConfigManager.Configuration.Save(ConfigurationSaveMode.Modified);

            MessageBox.Show("数据库配置保存成功!", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            WindowHelper.ShowPageAccountSetManagement();
        }
        #endregion
    }
}
