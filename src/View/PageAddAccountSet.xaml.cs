/*
 * WPF page for registering a database account set: the user picks a database from the server,
 * picks a licensed version, enters a name and, when IIS is supported, picks a virtual directory,
 * then saves. Opening the database drop-down fills the list once. Choosing a database rebinds
 * static connection strings to it, reads its edition and filters the version table. Saving
 * validates the form, then a BackgroundWorker reads a status code and, on "Successed", uploads the
 * record and returns to the account-set management page. The field EditionType, set during
 * database selection, later decides which upload call is used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using DBUtility;
using WLTDAL;
using Newtonsoft.Json;
using WLTServer.Core.Helper;
using WLTServer.Command;
namespace WLTServer.View
{
    /// <summary>
    /// PageAddAccountSet.xaml 的交互逻辑
    /// </summary>
    public partial class PageAddAccountSet : Page
    {
        #region 变量
        //操作数据库的方案
        private SetIntercalate DAL = new SetIntercalate();

        //存放授权版本表
        private DataTable AccessEditionTbl;

        //添加月结账套类型
        private string EditionType = string.Empty;

        /// <summary>
        /// 帮助接口
        /// </summary>
        WindowHelper Helper = new WindowHelper();

        /// <summary>
        /// 虚拟目录
        /// </summary>
        string VirtualName = string.Empty;

        /// <summary>
        /// 选择的数据库账套
        /// </summary>
        string SelectedAccountSet = string.Empty;

        /// <summary>
        /// 选择的服务器数据
        /// </summary>
        string SelectedWLTVersionList = string.Empty;

        /// <summary>
        /// 账套名称
        /// </summary>
        string AccountSetName = string.Empty;

        /// <summary>
        /// 异步调用函数
        /// </summary>
        private System.ComponentModel.BackgroundWorker bgWorker;

        /// <summary>
        /// 虚拟目录创建状态
        /// </summary>
        bool state = false;
        #endregion

        #region 初始化后台线程
        public PageAddAccountSet()
        {
            // The Loaded handler is attached after InitializeComponent, and VirtualName takes its
            // starting value from PublicClass, so the Loaded handler can preselect it in the
            // directory list.
            this.InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(this.PageAddAccountSet_Loaded);
            this.VirtualName = PublicClass.VirtualName;
        }
        #endregion

        #region 页面加载
        private void PageAddAccountSet_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs first so that the Visibility test below sees the panel state that matches
            // PublicClass.IsIISsupported.
            IsIISsupported();
            // Loaded 订阅了两次，列表只填一次
            if (this.SPOptVirtualDirectory.Visibility == Visibility.Visible && cbOptVirtualDirectory.Items.Count == 0)
            {
                VirtualDirectoryHelper VD = new VirtualDirectoryHelper();
                // The site list is requested with a key made of "-1", the SQL server and the
                // product name. Its first table goes through DataTableDecrypt before the
                // VirtualName column is read.
                DataTable dt = DESEncrypt.DataTableDecrypt(VD.GetSitesList_Different("-1" + PublicClass.SqlServer + PublicClass.ProductName).Tables[0]);
                foreach (DataRow row in dt.Rows)
                {
                    cbOptVirtualDirectory.Items.Add(row["VirtualName"].ToString());
                }
                // Setting SelectedItem raises CbOptVirtualDirectory_SelectionChanged, which writes
                // the same value back to VirtualName. If the name is not in the list, nothing is
                // selected and VirtualName keeps its earlier value.
                cbOptVirtualDirectory.SelectedItem = VirtualName;
            }
        }

        private void CbOptVirtualDirectory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null check covers the case where the preselected name was not found, so
            // VirtualName is not overwritten with nothing.
            if (cbOptVirtualDirectory.SelectedItem != null)
            {
                this.VirtualName = cbOptVirtualDirectory.SelectedItem.ToString();
            }
        }
        #endregion

        #region 保存
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // The version combo box is bound to a DataView, so its selected item is a DataRowView.
            // It is null when no version row is selected.
            DataRowView version = cbWLTVersionList.SelectedItem as DataRowView;
            string Messge = string.Empty;
            // The checks run in order and only the first failure is reported: name, then database,
            // then version.
            if (txtAccountSetName.Text.Trim().Length == 0)
            {
                Messge = "账套名称不能为空!";
            }
            else if (cbGraspDBList.SelectedItem == null || cbGraspDBList.SelectedItem.ToString() == "")
            {
                Messge = "请选择数据库账套!";
            }
            else if (version == null)
            {
                Messge = "请选择授权版本!";
            }
            if (Messge.Length > 0)
            {
                MessageBox.Show(Messge, "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // These values are copied into fields only after validation passes, so the fields
            // always hold a complete, checked set.
            SelectedAccountSet = cbGraspDBList.SelectedItem.ToString();
            SelectedWLTVersionList = version["VersionsCode"].ToString();
            AccountSetName = txtAccountSetName.Text.Trim();
            // Argument mapping: EditionType fills both type and EditionTypeVlues; the database
            // name fills both ZTCode and dbs; VersionsCode becomes EditionName and VersionsName
            // becomes ShowEditionName.
            DoWork(EditionType, SelectedAccountSet, AccountSetName, EditionType, SelectedWLTVersionList, version["VersionsName"].ToString(), SelectedAccountSet, VirtualName);
        }
        #endregion

        #region 是否支持IIS
        /// <summary>
        /// 版本是否支持IIS
        /// </summary>
        public void IsIISsupported()
        {
            // Only the exact text "支持" shows the virtual directory row. Any other value, including
            // empty, hides it.
            if (PublicClass.IsIISsupported == "支持")
            {
                this.RowDef.Height = new GridLength(80);
                this.SPOptVirtualDirectory.Visibility = Visibility.Visible;
            }
            else
            {
                // A row height of 0 takes the hidden panel out of the layout, because Hidden alone
                // would still reserve its space.
                this.RowDef.Height = new GridLength(0);
                this.SPOptVirtualDirectory.Visibility = Visibility.Hidden;
            }
        }
        #endregion 

        #region 服务器处理线程
        /// <summary>
        /// 后台处理线程
        /// </summary>
        public void DoWork(string type,string ZTCode,string ZTName,string EditionTypeVlues,string EditionName,string ShowEditionName,string dbs, string VirtualName)
        {
            #region 调用后台线程处理服务器连接
            // A new worker is created on each save. ReturnValues is captured by both handlers
            // below, which is how the status passes from the worker thread to the completion
            // handler.
            bgWorker = new System.ComponentModel.BackgroundWorker();
            bgWorker.WorkerReportsProgress = true;

            //处理返回值标识
            string ReturnValues = string.Empty;
            bgWorker.DoWork += delegate(object s, System.ComponentModel.DoWorkEventArgs es)
            {
                // DoWork runs on a thread-pool thread, so the busy indicator has to be changed
                // through the Dispatcher.
                this.Dispatcher.Invoke(() =>
                {
                    this._busyIndicator.IsBusy = true;
                });
                //开始链接服务器
                ReturnValues = Helper.Info;
            };
            //消息处理完成后调用函数
            bgWorker.RunWorkerCompleted += delegate(object s, System.ComponentModel.RunWorkerCompletedEventArgs es)
            {
                this.Dispatcher.Invoke(() =>
                {
                    this._busyIndicator.IsBusy = false;
                });

                string Values = string.Empty;
                // Each known code maps to a fixed message. Any other value is shown to the user as
                // is, so unexpected status text still reaches them.
                switch (ReturnValues)
                {
                    case "Successed":
                        bool IsSucess = false;
                        // Only the EditionType value "月结账套", produced by GetBillMenu for serial
                        // "2", selects the month-end upload. Every other type uses
                        // UploadZhangtaoInfo.
                        if (type == "月结账套")
                        {
                            IsSucess = DAL.UploadyuejiezhangtaoInfo(ZTCode, ZTName, EditionTypeVlues, EditionName, ShowEditionName, dbs, VirtualName);
                        }
                        else
                        {
                            IsSucess = DAL.UploadZhangtaoInfo(ZTCode, ZTName, EditionTypeVlues, EditionName, ShowEditionName, dbs, VirtualName);
                        }
                        if (IsSucess)
                        {
                            // The page leaves only after a successful upload. The message box
                            // below is still shown after navigation starts.
                            this.NavigationService.Navigate(new Uri("/WebAdm;component/View/PageAccountSetManagement.xaml", UriKind.Relative));
                            Values = "成功保存账套数据信息";
                        }
                        else
                        {
                            Values = "保存账套数据信息失败";
                        }
                        break;
                    case "500007":
                        Values = string.Format("在{0}未找到{1},请检查配置文件", PublicClass.SystemName, "授权标识");
                        break;
                    case "500008":
                        Values = string.Format("在{0}未找到{1},请检查配置文件", PublicClass.SystemName, "授权序列号");
                        break;
                    case "月结账套":
                        Values = string.Format("在{0}未找到{1},请检查配置文件", PublicClass.SystemName, "安装路径");
                        break;
                    case "500027":
                        Values = string.Format("在{0}未找到{1},请检查配置文件", PublicClass.SystemName, "外网访问服务器地址");
                        break;
                    case "1":
                        Values = string.Format("在{0}未找到{1},请检查配置文件", PublicClass.SystemName, "内网访问服务器地址");
                        break;
                    case "2":
                        Values = string.Format("在{0}中{1}", PublicClass.SystemName, "授权版本不可用");
                        break;
                    default:
                        Values = ReturnValues;
                        break;
                }
                MessageBox.Show(Values, "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            };
            #endregion
            // Both handlers must be attached before RunWorkerAsync, or the completion handler
            // would never see the result.
            bgWorker.RunWorkerAsync();
        }
        #endregion 

        #region 取消操作
        /// <summary>
        /// 取消操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the management page without saving; no fields are cleared.
            this.NavigationService.Navigate(new Uri("/WebAdm;component/View/PageAccountSetManagement.xaml", UriKind.Relative));
        }
        #endregion

        #region 数据库登陆
        /// <summary>
        /// 绑定数据库下拉列表
        /// </summary>
        private void BindDbName()
        {
            // The static connection strings are reset every time the drop-down opens, before the
            // list check. Other pages using DbHelperSQL or DbHelperSQLite see these values
            // afterwards.
            DbHelperSQLite.connectionString = DbHelperSQLite.GetConnectionString("WebAdm", PublicClass.RunAddress);
            DbHelperSQL.connectionStringtext = DbHelperSQL.GetConnectionStringtext("WebAdm", PublicClass.SqlServer, PublicClass.SqlUser, PublicClass.SqlPwd);//登陆数据库，用于列出数据库下拉列表
            DbHelperSQL.connectionStringtextSqlNew = DbHelperSQL.GetConnectionStringtext("WebAdm", PublicClass.SqlServer, PublicClass.SqlUser, PublicClass.SqlPwd);//登陆数据库，用于创建数据库                     
            try
            {
                // The list is filled only while it is empty, so reopening the drop-down does not
                // add duplicate names.
                if (cbGraspDBList.Items.Count == 0) //只有项数为0时才绑定账套
                {
                    DataTable dt = DAL.SelectDateBase();
                    int count = dt.Rows.Count;
                    if (count > 0)
                    {
                        // Starting at row 1 and stopping at count - 4 leaves out the first row and
                        // the last four. For 10 rows, rows 1 to 6 are added, and column 3 supplies
                        // the name. With 5 rows or fewer, nothing is added.
                        for (int i = 1; i <= count - 4; i += 1)
                        {
                            this.cbGraspDBList.Items.Add(dt.Rows[i][(3)].ToString());
                        }
                    }
                    else
                    {
                        // Shown only when the query returns no rows at all.
                        MessageBox.Show("请选择或创建一个账套", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged under code "350006" with the method name and exception text
                // in slots 1 and 2. The same text is then shown to the user.
                String stMessage = "350006";
                string[] sTmp = new string[3];//无效登录
                sTmp[1] = "BindDbName";
                sTmp[2] = ex.Message;
                LogHelper.WriteLogs(stMessage, sTmp);
                MessageBox.Show(ex.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region 选中数据库
        /// <summary>
        /// 选中数据库
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbGraspDBList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The empty entry adds a prompt item to the version list. Any real selection removes
            // the empty entry from the database list.
            if (cbGraspDBList.SelectedItem.ToString() == "")
            {
                cbWLTVersionList.Items.Add("请选择授权可选项");
                cbWLTVersionList.SelectedIndex = 0;
            }
            else
            {
                cbGraspDBList.Items.Remove("");
                // The edition read from the selected database becomes the serial that
                // ReadAppDataModelJoinVersion turns into EditionType.
                var edition = GetDBGraspEdition();
                this.ReadAppDataModelJoinVersion(edition);//获取账套对应的服务器
            }
        }
        #endregion 

        #region 选中的连接字符串
        /// <summary>
        /// 获取所选择的连接字符串
        /// </summary>
        private string GetDBGraspEdition()
        {
            // "Successed" is the result whenever no edition could be read: when the query throws,
            // or when the selection is empty.
            string EditionName = "Successed"; //当前账套对应的版本
            //获取账套连接字符串---修改数据库连接地址
            #region
            //重新定义选择账套时的数据库连接字符串，避免连接其他账套时连接错误。
            if (cbGraspDBList.SelectedItem.ToString() != "")
            {
                string[] str = new string[16];
                // Only slots 1, 3, 5 and 7 carry values: server, selected database, user and
                // password. The other slots hold empty strings, and slots 9 to 15 stay null.
                str[0] = ""; str[1] = PublicClass.SqlServer; str[2] = ""; str[3] = cbGraspDBList.SelectedItem.ToString(); str[4] = ""; str[5] = PublicClass.SqlUser; str[6] = ""; str[7] = PublicClass.SqlPwd; str[8] = "";
                //数据库连接字符串
                DbHelperSQL.connectionStringtextSqlZT = DbHelperSQL.GetConnectionStringtextSql(str);  //获取账套连接
                string[] userdate = new string[16];
                userdate[0] = ""; userdate[1] = PublicClass.SqlServer; userdate[2] = ""; userdate[3] = cbGraspDBList.SelectedItem.ToString(); userdate[4] = ""; userdate[5] = PublicClass.SqlUser; userdate[6] = ""; userdate[7] = PublicClass.SqlPwd; userdate[8] = "";
                // A second connection string is built from the same parts and stored in
                // DbHelperSQL.connectionString. GetEdition and later DAL calls use it to read the
                // selected database.
                DbHelperSQL.connectionString = DbHelperSQL.GetConnectionStringtextSql(userdate); //用于读取版本，判断用户权限
                #endregion
                //查询连接账套中查询版本号 
                try
                {
                    // Any exception here is treated as an old-format account set: it is logged and
                    // the default "Successed" is returned.
                    EditionName = DAL.GetEdition(cbGraspDBList.SelectedItem.ToString());
                }
                catch (Exception ex)
                {
                    String stMessage = "350006";
                    string[] sTmp = new string[3];
                    sTmp[1] = "GetDBGraspEdition";
                    sTmp[2] = ex.Message;
                    LogHelper.WriteLogs(stMessage, sTmp);
                    MessageBox.Show("所选账套是旧版本，请更新账套或重新创建账套再进行添加", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                    return EditionName;
                }
            }
            else
            {
                MessageBox.Show("所选账套是旧版本，请更新账套或重新创建账套再进行添加", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return EditionName;
        }
        #endregion 

        #region 根据用户标识获取需要的授权版本
        /// <summary>
        /// 获取账套类型菜单可写入列表
        /// </summary>
        /// <param name="Serial"></param>
        /// <returns></returns>
        private string GetBillMenu(string Serial)
        {
            string EditionName = "";
            // Worked mapping: "1" gives "1", "2" gives "月结账套", "3" gives "2", and anything else,
            // including "Successed", gives "500007". The result is stored as EditionType and used
            // to filter the version table.
            switch (Serial)
            {
                case "1":
                    EditionName = "1";
                    break;
                case "2":
                    EditionName = "月结账套";
                    break;
                case "3":
                    EditionName = "2";
                    break;
                default:
                    EditionName = "500007";
                    break;
            }
            return EditionName;
        }
        #endregion

        #region 增加授权可选项数据库，服务器外网和服务器内网
        /// <summary>
        /// 增加授权可选的数据库服务器网络等级
        /// </summary>
        /// <param name="Serial"></param>
        private void ReadAppDataModelJoinVersion(string Serial)
        {
            try
            {
                string Values = string.Empty;
                // EditionType is set here, before the query, so a later save uses the type that
                // matches this database even if the version query fails.
                EditionType = this.GetBillMenu(Serial);
                // GetDBGraspEdition runs again: it rebuilds both connection strings and reads the
                // edition a second time. That value is then used as the VersionsCode to preselect.
                Values = this.GetDBGraspEdition();
                // ItemsSource is cleared before Items.Clear because Items cannot be changed while
                // a source is bound. This also removes the placeholder added for an empty
                // selection.
                cbWLTVersionList.ItemsSource = null;
                cbWLTVersionList.Items.Clear();
                // The filter is built as filedvalue='<EditionType>'. For serial "2" it becomes
                // filedvalue='月结账套'.
                DataTable editionList = DAL.SelectInfo(string.Format("filedvalue='{0}{1}", EditionType, "'"));
                //判断授权内容是否存在
                if (editionList.Rows.Count > 0)
                {
                    // The table is kept in a field and bound through its DefaultView. VersionsName
                    // is shown and VersionsCode is the value that SelectedValue matches.
                    AccessEditionTbl = editionList;
                    cbWLTVersionList.ItemsSource = AccessEditionTbl.DefaultView;
                    cbWLTVersionList.DisplayMemberPath = "VersionsName";
                    cbWLTVersionList.SelectedValuePath = "VersionsCode";
                    cbWLTVersionList.SelectedValue = Values;//获取账套对应的服务器
                }
                // No selection means either no matching version rows or no row whose code equals
                // the edition read. Save is disabled and the edition value picks the message.
                if (cbWLTVersionList.SelectedItem == null)
                {
                    btnSave.IsEnabled = false;
                    string Messge = string.Empty;
                    switch (Values)
                    {
                        case "500007":
                            Messge = "未找到授权标识,请检查配置文件";
                            break;
                        case "500008":
                            Messge = "未找到授权序列号,请检查配置文件";
                            break;
                        case "500027":
                            Messge = "未找到外网访问服务器地址,请检查配置文件";
                            break;
                        case "500028":
                            Messge = "未找到内网访问服务器地址,请检查配置文件";
                            break;
                        default:
                            Messge = "500041";
                            break;
                    }
                    MessageBox.Show(Messge, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                btnSave.IsEnabled = false;//不可用
                String stMessage = "350006";
                string[] sTmp = new string[3];
                sTmp[1] = "ReadAppDataModelJoinVersion";
                sTmp[2] = ex.Message;
                LogHelper.WriteLogs(stMessage, sTmp);
                // Any failure while loading versions disables save and shows code "500041".
                MessageBox.Show("500041", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion 
        #region 选择版本ZTAccessEdition
        /// <summary>
        /// 选中授权
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbWLTVersionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //是否可用
            if (btnSave.IsEnabled == false)
            {
                // Any change of version selection turns save back on, whether save was disabled by
                // a failed lookup or by the catch above.
                btnSave.IsEnabled = true;
            }
        }

        private void CbGraspDBList_DropDownOpened(object sender, EventArgs e)
        {
            // The database list is loaded lazily, on the first opening of the drop-down, rather
            // than when the page loads.
            this.BindDbName();
        }
        #endregion
    }
}
