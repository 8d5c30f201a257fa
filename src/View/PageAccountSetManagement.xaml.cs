/*
 * Lets the user view and upgrade account sets, each an entry tied to its own database. On load,
 * the page shows or hides the virtual directory controls based on the IIS check value, and
 * disables add, edit and delete when the product is not registered. A row's update button, and the
 * one-click upgrade for every row, first sets the static DbHelperSQL.connectionString to that
 * row's database. CheckAccountSetVersionAsync then reads version rows and, directly or after a
 * prompt, calls CreateAccountSetAsync. That method copies the connection string before starting
 * its BackgroundWorker, so each write keeps its own row's database even after the static changes
 * again.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using DBUtility;
using Lierda.WPFHelper;
using Newtonsoft.Json;
using WLTDAL;
using WLTServer.Command;
using WLTServer.Core.Helper;
using WLTServer.Model;
using WLTServer.ViewModel;

namespace WLTServer.View
{
    /// <summary>
    /// PageAccountSetManagement.xaml 的交互逻辑
    /// </summary>
    public partial class PageAccountSetManagement : Page
    {
        #region Page_Loaded

        /// <summary>
        /// Used only by DoWork, which replaces it with a new worker on every call.
        /// </summary>
        private BackgroundWorker bgWorker;

        /// <summary>
        /// Runs the console command whose output DoWork turns into a message.
        /// </summary>
        WindowHelper Helper = new WindowHelper();

        public PageAccountSetManagement()
        {
            InitializeComponent();
            // Set after InitializeComponent, because the named text elements exist only after it
            // runs.
            btnAddVirtualDirectoryText.Text = I18N.GetLanguageValue("btnAddVirtualDirectoryText");
            btnRegisterAccountSetText.Text = I18N.GetLanguageValue("btnRegisterAccountSetText");
            btnAddAccountSetText.Text = I18N.GetLanguageValue("btnAddAccountSetText");
            btnEditAccountSetText.Text = I18N.GetLanguageValue("btnEditAccountSetText");
            btnDelAccountSetText.Text = I18N.GetLanguageValue("btnDelAccountSetText");
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            IsIISsupported();

            // Registration status is read once, at load; nothing on this page enables these
            // buttons again.
            if (PublicClass.RegisteredStatus == false)
            {
                btnAddAccountSet.IsEnabled = false;
                btnEditAccountSet.IsEnabled = false;
                btDelAccountSet.IsEnabled = false;
            }

        }

        public void IsIISsupported()
        {
            // An exact string match: null or any value other than "7.0" collapses all three
            // controls.
            if (PublicClass.IsIISsupported == "7.0")
            {
                spOptVirtualDirectory.Visibility = Visibility.Visible;
                btnAddVirtualDirectory.Visibility = Visibility.Visible;
                btnRegisterAccountSet.Visibility = Visibility.Visible;
            }
            else
            {
                spOptVirtualDirectory.Visibility = Visibility.Collapsed;
                btnAddVirtualDirectory.Visibility = Visibility.Collapsed;
                btnRegisterAccountSet.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region 选择站点
        /// <summary>
        /// 选中的站点交给 AccountSetModel，再执行 VDSelectionChangedCommand
        /// </summary>
        private void CbVirtualDirectoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast throws if the page's DataContext is not an AccountSetViewModel.
            AccountSetViewModel vm = (AccountSetViewModel)DataContext;
            IISModel site = cbVirtualDirectoryList.SelectedItem as IISModel;
            // The selection is null when it is cleared; then the model and command are left alone.
            if (site != null)
            {
                // The model is replaced before the command runs, so the command sees the newly
                // selected site.
                vm.AccountSetModel = new AccountSetModel { CodingAppId = site.IISSitId, StartAppName = site.IISSiteNameShort, StartAppFilePath = site.PathWayName };
                vm.VDSelectionChangedCommand.Execute(site);
            }
        }
        #endregion

        #region 写入账套版本
        /// <summary>
        /// 把当前系统版本写入 DbHelperSQL.connectionString 的账套数据库
        /// </summary>
        private void CreateAccountSetAsync()
        {
            // 连接在开始时取下，一键升级逐个账套改写它
            string connection = DbHelperSQL.connectionString;
            // Filled in DoWork and read in RunWorkerCompleted, which runs only after DoWork
            // returns.
            string msg = string.Empty;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, es) =>
            {
                // DoWork runs on a pool thread, so the busy indicator is set through the
                // Dispatcher, which waits until the UI thread has applied it.
                this.Dispatcher.Invoke(new Action(delegate
                {
                    this._busyIndicator.IsBusy = true;
                }));
                try
                {
                    // Uses the captured connection rather than the static, which a one-click
                    // upgrade may already have moved on to another row.
                    new Install().UpdateIISAdminInfo(connection, PublicClass.SerVer, PublicClass.SerEdition);
                    msg = "账套版本更新成功!";
                }
                catch (Exception ex)
                {
                    // The exception is handled here, so the worker itself ends without an error;
                    // the failure reaches the user only through msg.
                    LogHelper.WriteLog("错误", "错误信息:", ex.ToString());
                    msg = "账套版本更新失败!" + ex.Message;
                }
            };
            worker.RunWorkerCompleted += (s, es) =>
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    this._busyIndicator.IsBusy = false;
                }));
                // One message box per call, so a one-click upgrade shows one box per row.
                Lierda.WPFHelper.MessageBox.Show(msg, "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            };
            // Returns at once; the write and the message happen later.
            worker.RunWorkerAsync();
        }
        #endregion

        //修改
        private void BtnUpdateAction_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button sits in a row, so its DataContext is that row's account set, whether
            // or not the row is selected.
            var rowselect = (AccountSetModel)((FrameworkElement)sender).DataContext;

            // Only slots 14 to 22 are filled. string.Concat treats the null slots as empty, so the
            // result is those nine pieces joined in order: Server=…;Database=…;User ID=…;Password=….
            string[] values = new string[25];
            values[14] = "Server=";
            values[15] = PublicClass.SqlServer;
            values[16] = ";Database=";
            values[17] = rowselect.DataBaseName;
            values[18] = ";User ID=";
            values[19] = PublicClass.SqlUser;
            values[20] = ";Password=";
            values[21] = PublicClass.SqlPwd;
            values[22] = ";Connect Timeout=30";
            // The static stays set after this handler returns, and later database calls that use
            // it go to this row's database.
            DbHelperSQL.connectionString = string.Concat(values);

            // False means compare the versions and ask before writing.
            CheckAccountSetVersionAsync(false);
        }
        private void CheckAccountSetVersionAsync(bool IsOneClickUpgrade)
        {
            Install install = new Install();
            DataTable dt = install.GetIISAdminInfo();

            //获取数值
            string SetNo = "";
            string Edition = "";

            // Visits rows 3, 8, 13 and so on, stopping after Count - 3. With 13 rows it reads rows
            // 3 and 8. With 5 rows or fewer it reads none, and SetNo stays empty.
            for (int i = 3; i <= (dt.Rows.Count - 3); i += 5)
            {
                string path = dt.Rows[i]["Path"].ToString().Trim();
                // A "<DIR>" row adds its bare value and a "DIR" row adds it wrapped in commas. For
                // example, "1" from a "<DIR>" row then "2" from a "DIR" row give "1,2,", which has
                // the same shape as Edition.
                if (path == "<DIR>")
                {
                    SetNo += dt.Rows[i]["File Version"].ToString().Trim();
                }
                else if (path == "DIR")
                {
                    SetNo += "," + dt.Rows[i]["File Version"].ToString().Trim() + ",";
                }
            }

            // The one-click path writes the version at once, with no comparison or prompt.
            if (IsOneClickUpgrade)
            {
                CreateAccountSetAsync();
            }
            else
            {
                string str = string.Empty;
                //系统+版本
                Edition = PublicClass.SerVer + "," + PublicClass.SerEdition + ",";

                // When the versions differ, the prompt joins the system name, the marker strings
                // and both version strings; when they match, only the marker is shown.
                if (SetNo != Edition)
                {
                    string[] arr = new string[6];
                    arr[0] = PublicClass.SystemName;
                    arr[1] = "@DATAlT";
                    arr[2] = Edition;
                    arr[3] = "@VERSIONMODEL";
                    arr[4] = SetNo;
                    arr[5] = "@VERSIONTYPE";
                    str = string.Concat(arr);
                }
                else
                {
                    str = "@VERSIONMODEL";
                }

                // The version is written only when OK is chosen; Cancel leaves the database
                // unchanged.
                if (Lierda.WPFHelper.MessageBox.Show(str, "提示", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    CreateAccountSetAsync();
                }
            }
        }

        /// <summary>
        /// Runs the "version" command in the background and turns its output into a message for the
        /// user.
        /// </summary>
        public void DoWork()
        {
            bgWorker = new BackgroundWorker();
            string ReturnValues = string.Empty;
            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.DoWork += (s, es) =>
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    this._busyIndicator.IsBusy = true;
                }));
                // Runs off the UI thread, so the command's wait does not freeze the page.
                ReturnValues = this.Helper.DoDosCommand("version");
            };
            bgWorker.RunWorkerCompleted += (s, es) =>
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    this._busyIndicator.IsBusy = false;
                }));
                string msg = string.Empty;
                // Each case must equal the whole returned text. Any other text, even if it differs
                // only in spacing, falls to the default, which shows the raw output.
                switch (ReturnValues)
                {
                    case "Microsoft Windows [版本 10.0.10240]":
                        msg = "检测到操作系统为：Windows 10（黄金版）无需升级";
                        break;
                    case "Microsoft Windows [版本 10.0.14393]":
                        msg = $"检测到操作系统为：Windows 10 {PublicClass.SystemName} 周年更新{Environment.NewLine}周年更新主要改进：{Environment.NewLine}（1）Win10应用屏幕录制{Environment.NewLine}（2）Windows Hello识别脸部{Environment.NewLine}（3）Cortana支持指纹登陆{Environment.NewLine}（4）Windows Ink{Environment.NewLine}（5）Edge浏览器整合扩展{Environment.NewLine}（6）新版变色龙启动管理器{Environment.NewLine}（7）加速睡眠和唤醒{Environment.NewLine}（8）win10睡眠后wifi依然连接{Environment.NewLine}（9）新版变色龙启动管理器{Environment.NewLine}（10）加速睡眠和唤醒{Environment.NewLine}（11）win10睡眠后wifi依然连接{Environment.NewLine}（12）后台进程睡眠状态进一步优化{Environment.NewLine}（13）最新可视化：更新到WDDM2.3版—提升DX12的效率...{Environment.NewLine}（14）睡眠后进程重新整理，释放内存{Environment.NewLine}（15）Windows 10动态锁定—远离电脑后自动锁定...";
                        break;
                    case "Microsoft Windows [版本 5.2.3790]":
                        msg = $"检测到操作系统为：Windows XP {PublicClass.SystemName} 建议升级";
                        break;
                    case "Microsoft Windows [版本 6.0.6001]":
                        msg = $"检测到操作系统为：Windows Vista {PublicClass.SystemName} 建议升级";
                        break;
                    case "Microsoft Windows [版本 6.1.6001]":
                        msg = $"检测到操作系统为：Windows 7 {PublicClass.SystemName} 建议升级";
                        break;
                    case "Microsoft Windows [版本 6.1.7600]":
                        msg = "检测到操作系统为：Windows 7(黄金版) 建议升级";
                        break;
                    case "Microsoft Windows [版本 6.1.7601]":
                        msg = $"检测到操作系统为：Windows 7 {PublicClass.SystemName} 建议升级";
                        break;
                    default:
                        msg = ReturnValues;
                        break;
                }
                // RunWorkerCompleted runs on the thread that started the worker, here the UI
                // thread, so the box can be shown directly.
                Lierda.WPFHelper.MessageBox.Show(msg, "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            };
            bgWorker.RunWorkerAsync();
        }

        //一键升级 点击事件
        private void BtnOneClickUpgrade_ClickAsync(object sender, RoutedEventArgs e)
        {
            // The upgrade loop runs only when OK is chosen; Cancel ends the handler with nothing
            // changed.
            if (Lierda.WPFHelper.MessageBox.Show("建议进行数据备份，是否需要备份？", "提示", MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.OK)
            {
                // An empty grid gets a reminder instead of an upgrade.
                if (dg_VirtualDirectoryData.Items.Count > 0)
                {
                    foreach (AccountSetModel item in dg_VirtualDirectoryData.Items)
                    {
                        // These statics, like the connection string, are overwritten for each row
                        // and end holding the last row's values.
                        PublicClass.SqlDbs = item.DataBaseName;
                        PublicClass.EditionName = item.EditionName;
                        string[] values = new string[25];
                        values[14] = "Server=";
                        values[15] = PublicClass.SqlServer;
                        values[16] = ";Database=";
                        values[17] = item.DataBaseName;
                        values[18] = ";User ID=";
                        values[19] = PublicClass.SqlUser;
                        values[20] = ";Password=";
                        values[21] = PublicClass.SqlPwd;
                        values[22] = ";Connect Timeout=30";
                        DbHelperSQL.connectionString = string.Concat(values);
                        // True goes straight to CreateAccountSetAsync, which copies the connection
                        // string before starting its worker. The writes for several rows can
                        // therefore run at the same time, each against its own database.
                        CheckAccountSetVersionAsync(true);
                    }
                }
                else
                {
                    // The result of this prompt is not checked; either button simply closes it.
                    Lierda.WPFHelper.MessageBox.Show("请先安装账套~", "提示", MessageBoxButton.OKCancel, MessageBoxImage.Information);
                }
            }
        }
    }
}
