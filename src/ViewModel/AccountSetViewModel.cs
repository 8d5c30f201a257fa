/*
 * Backs a WPF window that lists account sets and IIS site entries, writes an encrypted connection
 * string into a site's config file and opens registration pages in the browser. Data arrives as
 * DataTables from SetIntercalate and VirtualDirectoryHelper. The load methods check the row count
 * on the calling thread, then post the row-to-model conversion to the application dispatcher, so
 * the bound ObservableCollections fill on the UI thread after the method has returned. Much state
 * is shared through static PublicClass settings: SelectionChangedAccountSet stores a path and
 * virtual name there, and WriteInWebConfig and GetAccountSetListData read them afterwards, so that
 * order must be kept. Commands are RelayCommand properties wired to the private handlers.
 */
using DBUtility;
using Lierda.WPFHelper;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WLTDAL;
using WLTServer.Command;
using WLTServer.Core.Helper;
using WLTServer.Core.MVVM;
using WLTServer.Model;

namespace WLTServer.ViewModel
{
    public partial class AccountSetViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the bindable properties below; the object-typed ones are created
        /// lazily by their getters.
        /// </summary>
        private AccountSetModel accountSetModel;
        private ObservableCollection<AccountSetModel> accountSetModels;
        private AccountSetModel selectedItem;

        private IISModel iISModel;
        private ObservableCollection<IISModel> iISModels;
        private IISModel cbVDListSelected;

        private string _VirtualName;

        /// <summary>
        /// Used by WriteInWebConfig to encrypt the connection string before it is written out.
        /// </summary>
        DESEncrypt des = new DESEncrypt();

        WindowHelper Helper = new WindowHelper();

        /// <summary>
        /// 构造函数
        /// </summary>
        public AccountSetViewModel()
        {
            // Initialize runs on a thread-pool task, so the constructor returns without
            // waiting, and anything it sets may not be ready when bindings first read this view
            // model.
            Task.Factory.StartNew(() =>
                {

                    Initialize();
                }
           );
        }

        /// <summary>
        /// The getter creates an empty model on first read, so bindings never receive null. The
        /// setter raises PropertyChanged with a literal name that must match the property name. The
        /// other model and collection properties below follow the same pattern.
        /// </summary>
        public AccountSetModel AccountSetModel
        {
            get
            {
                if (accountSetModel == null)
                {
                    accountSetModel = new AccountSetModel();
                }
                return accountSetModel;
            }
            set
            {
                accountSetModel = value;
                OnPropertyChanged("AccountSetModel");
            }
        }
        public ObservableCollection<AccountSetModel> AccountSetModels
        {
            get
            {
                if (accountSetModels == null)
                {
                    accountSetModels = new ObservableCollection<AccountSetModel>();
                }
                return accountSetModels;
            }
            set
            {
                accountSetModels = value;
                OnPropertyChanged("AccountSetModels");
            }
        }
        public AccountSetModel SelectedItem
        {
            get
            {
                if (selectedItem == null)
                {
                    selectedItem = new AccountSetModel();
                }
                return selectedItem;
            }
            set
            {
                selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        public IISModel IISModel
        {
            get
            {
                if (iISModel == null)
                {
                    iISModel = new IISModel();
                }
                return iISModel;
            }
            set
            {
                iISModel = value;
                OnPropertyChanged("IISModel");
            }
        }
        public ObservableCollection<IISModel> IISModels
        {
            get
            {
                if (iISModels == null)
                {
                    iISModels = new ObservableCollection<IISModel>();
                }
                return iISModels;
            }
            set
            {
                iISModels = value;
                OnPropertyChanged("IISModels");
            }
        }
        public IISModel CbVDListSelected
        {
            get
            {
                if (cbVDListSelected == null)
                {
                    cbVDListSelected = new IISModel();
                }
                return cbVDListSelected;
            }
            set
            {
                cbVDListSelected = value;
                OnPropertyChanged("CbVDListSelected");
            }
        }
        public string VirtualName
        {
            get
            {
                return _VirtualName;
            }
            set
            {
                _VirtualName = value;
                OnPropertyChanged("VirtualName");
            }
        }

        #region 选择站点集合

        /// <summary>
        /// 选择站点集合
        /// </summary>
        public ICommand VDSelectionChangedCommand { get { return new RelayCommand(SelectionChangedAccountSet); } }
        #endregion

        #region 获取站点集合
        /// <summary>
        /// 获取站点集合
        /// </summary>
        /// <returns></returns>
        public int GetAccountSetListData()
        {
            // Starts as OK and is overwritten only when no rows come back or an exception is
            // caught.
            int intReturn = Convert.ToInt32(EnumStatus.OK);
            try
            {
                SetIntercalate SetIntercalate = new SetIntercalate();
                // The collection is replaced before the query, which raises the change
                // notification at once; rows are appended to the new instance later, on the
                // dispatcher.
                AccountSetModels = new ObservableCollection<AccountSetModel>();
                // The third argument is true only when the numeric value of
                // EnumStatus.Normal_Manger is zero. The virtual name comes from PublicClass, which
                // SelectionChangedAccountSet sets just before calling here.
                DataTable dt = SetIntercalate.GetAccountSetListData("", PublicClass.VirtualName, Convert.ToInt32(EnumStatus.Normal_Manger) == 0);
                // OK is returned as soon as rows exist, before the posted callback has added them,
                // so callers cannot rely on AccountSetModels being filled when this returns.
                if (dt.Rows.Count > 0)
                {
                    //异步
                    ThreadPool.QueueUserWorkItem(new WaitCallback((d) =>
                                {
                                    // A pool thread has no synchronization context of its own, so
                                    // one bound to the application dispatcher is installed. Post
                                    // then runs the loop on the UI thread, which
                                    // ObservableCollection changes seen by bindings require.
                                    SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                                    SynchronizationContext.Current.Post((pl) =>
                                    {
                                        // Numbering is by row order and starts at 1. For example,
                                        // three rows get CodingAppId 1, 2 and 3.
                                        // SelectionChangedAccountSet compares this value with
                                        // Normal_Manger.
                                        int CodingAppId = 1;
                                        foreach (DataRow row in dt.Rows)
                                        {
                                            AccountSetModels.Add(new AccountSetModel { CodingAppId = CodingAppId, ServerName = row["ServerName"].ToString(), LoginName = row["LoginName"].ToString()
                                        , LoginPassWord = row["LoginPassWord"].ToString(), EditionName = row["EditionName"].ToString(), DataBaseName = row["DataBaseName"].ToString(), StartAppFilePath = row["StartAppFilePath"].ToString()
                                        , StartAppName = row["StartAppName"].ToString() });
                                            CodingAppId += 1;
                                        }
                                    }, null);

                                }
                  ));
                }
                else
                {
                    intReturn = Convert.ToInt32(EnumStatus.DataIsNull);
                }

            }

            catch (Exception ex)
            {
                // Any exception from the query or from queuing the work is logged and reported
                // only as Failed.
                intReturn = Convert.ToInt32(EnumStatus.Failed);
                LogHelper.WriteLog("错误", "错误信息:", ex.ToString());
            }
            return intReturn;
        }
        #endregion

        #region 写入配置文件
        /// <summary>
        /// 写入配置文件
        /// </summary>
        private void WriteInWebConfig()
        {
            InstallData installData = new InstallData();
            // Encrypt runs before the try block, so an exception it throws is not caught by this
            // method.
            string connectionString = des.Encrypt("server=" + PublicClass.SqlServer + ";uid=" + PublicClass.SqlUser + ";pwd=" + PublicClass.SqlPwd, "YOUR_DES_KEY");
            try
            {
                // The success message appears only when WriteWebConfig returns true; a false
                // result shows nothing, and exceptions are only logged.
                if (installData.WriteWebConfig(PublicClass.Path, connectionString, PublicClass.SerVer))
                {
                    CustomMessageBox.Show("配置文件写入成功!", CustomMessageBoxButton.OK, CustomMessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("错误", "错误信息:", ex.ToString());
            }
        }
        #endregion

        #region RegisterAccountSetCommand
        /// <summary>
        /// Each read of this property returns a new RelayCommand instance, as does each other
        /// command property here.
        /// </summary>
        public ICommand RegisterAccountSetCommand { get { return new RelayCommand(LaunchRegistrationTool); } }

        /// <summary>
        /// 注册站点
        /// </summary>
        /// <param name="obj"></param>
        void LaunchRegistrationTool(object obj)
        {
            string url = "http://" + WLTServer.Core.Helper.PublicClass.port + "/TrialRegister.htm";
            try
            {
                // The URL is passed as the file name so the system's handler for http links opens
                // it. The using block disposes only the Process object, not the browser it
                // started.
                using (var p = new System.Diagnostics.Process())
                {
                    p.StartInfo.FileName = url;
                    p.Start();
                }
            }
            catch (Exception)
            {
                // Any start failure ends up here, and the URL is shown so the user can open it by
                // hand.
                CustomMessageBox.Show("无法启动浏览器!" + url, CustomMessageBoxButton.OK, CustomMessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// 注册提示
        /// </summary>
        private static void ShowRegistrationTips()
        {
            // This is a string comparison, so any value other than exactly "False", including
            // null, lets the checks continue.
            if (PublicClass.IsIISsupported != "False")
            {
                if (PublicClass.RegisteredStatusType == "产品试用注册")
                {
                    if (PublicClass.RegisteredTips == false)
                    {
                        // The flag is set before the prompt, so the trial prompt appears at most
                        // once while RegisteredTips stays true.
                        PublicClass.RegisteredTips = true;
                        if (CustomMessageBox.Show(PublicClass.SystemName + PublicClass.RegisteredStatusType + ",是否进行产品注册?", CustomMessageBoxButton.OKCancel, CustomMessageBoxIcon.Warning) == CustomMessageBoxResult.Yes)
                        {
                            using (var p = new System.Diagnostics.Process())
                            {
                                p.StartInfo.FileName = "http://" + PublicClass.port + "//Business/Login/Index.aspx";
                                p.Start();
                            }
                        }
                    }
                }
                else if (PublicClass.RegisteredStatusType == "联系进行产品注册")
                {
                    // The second status value skips the prompt and opens the database
                    // configuration page through the dispatcher.
                    DispatcherHelper.Invoke(WindowHelper.ShowPageDBConfig);
                }
            }
        }
        #endregion

        #region 一键升级
        public ICommand OneClickUpgradeCommand { get { return new RelayCommand((obj) => { }); } }
        #endregion

        #region 配置虚拟环境
        public ICommand VirtualDirectoryListCommand { get { return new RelayCommand((obj) => { DispatcherHelper.Invoke(WindowHelper.ShowPageVirtualDirectoryManagement); }); } }
        /// <summary>
        /// 配置虚拟环境方法
        /// </summary>
        /// <returns></returns>
        public bool OptVirtualDirectory()
        {
            bool bReturn = false;
            try
            {
                // The list is rebuilt from scratch. A fixed first entry with IISSitId -1 comes
                // ahead of the queried sites, and its short name is the same text that
                // SelectionChangedAccountSet checks in StartAppName.
                IISModels = new ObservableCollection<IISModel>();

                IISModel item = new IISModel();
                item.IISSitId = -1;
                item.IISSiteName = "";
                item.IISSiteNameShort = "站点配置管理(设置站点相关信息)";

                item.IISServicesName = "";
                item.RunTimeName = "";
                item.PathWayName = "";
                item.MachineName = "";

                IISModels.Add(item);

                VirtualDirectoryHelper VD = new VirtualDirectoryHelper();
                // The lookup key is "-1" followed directly by the SQL server name and the product
                // name, with no separator. The first table of the result is decrypted before use.
                DataTable dt = DESEncrypt.DataTableDecrypt(VD.GetSitesList_Different("-1" + PublicClass.SqlServer + PublicClass.ProductName).Tables[0]);

                if (dt.Rows.Count > 0)
                {
                    //异步
                    ThreadPool.QueueUserWorkItem(new WaitCallback((d) =>
                   {
                       SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                       SynchronizationContext.Current.Post((pl) =>
                       {
                           for (int i = 0; i < dt.Rows.Count; i++)
                           {
                               // Queried sites are numbered from 1 by row order, after the -1
                               // placeholder. For example, two rows give ids 1 and 2.
                               int IISSitId = i + 1;
                               IISModels.Add(new IISModel
                               {
                                   IISSitId = IISSitId,
                                   IISSiteName = dt.Rows[i]["IISSiteName"].ToString(),
                                   IISSiteNameShort = dt.Rows[i]["VirtualName"].ToString(),
                                   IISServicesName = dt.Rows[i]["IISServicesName"].ToString(),
                                   RunTimeName = dt.Rows[i]["RunTimeName"].ToString(),
                                   PathWayName = dt.Rows[i]["PathWayName"].ToString(),
                                   MachineName = dt.Rows[i]["MachineName"].ToString()
                               });
                           }
                       }, null);
                   }));

                    // True means rows were found and queued, not that they have already been added
                    // to IISModels.
                    bReturn = true;
                }
                else
                {
                    // With no configured sites, the management page is opened instead and the
                    // method returns false.
                    DispatcherHelper.Invoke(WindowHelper.ShowPageVirtualDirectoryManagement);
                    
                }

            }
            catch (Exception ex)
            {
                bReturn = false;
                LogHelper.WriteLog("错误", "错误信息:", ex.ToString());
            }
            return bReturn;
        }
        #endregion

        #region EditionNameCheck 编辑检查

        /// <summary>
        /// 编辑检查
        /// </summary>
        /// <param name="Model"></param>
        private void EditionNameCheck(AccountSetModel Model)
        {
            SetIntercalate SetIntercalate = new SetIntercalate();
            // The shared SqlDbs setting takes this model's database name before the query runs,
            // and keeps it even when no row matches.
            WLTServer.Core.Helper.PublicClass.SqlDbs = Model.DataBaseName;
            // Single quotes in the product and edition names are doubled so the values stay inside
            // their SQL string literals; null names are treated as empty.
            DataTable dt = SetIntercalate.gettestdata("select IISModelConfigName,IISModelSQLDBS,IISModelPageSize,IISModelSchedule,IISModelExchange,IISModelLogOn" +
                ",IISModelMonitor,IISModelOrderPrint from [IISModelConfig] with(nolock) where ProductName='" + (Model.StartAppFileName ?? "").Replace("'", "''") + "' and IISModelConfigName='" + (Model.EditionName ?? "").Replace("'", "''") + "'");
            if (dt.Rows.Count > 0)
            {
                // Only the first matching row is used. It overwrites the model's edition and
                // database names before they are submitted.
                Model.EditionName = dt.Rows[0]["IISModelConfigName"].ToString();
                Model.DataBaseName = dt.Rows[0]["IISModelSQLDBS"].ToString();

                SetIntercalate.SubmitAppsInfo(Model.ServerName, Model.LoginName, Model.StartAppFileName, Model.EditionName, Model.LoginPassWord, Model.DataBaseName, Model.StartAppFileShortcut);
            }
            // This is set whether or not a row matched, so it may still hold the edition name the
            // caller passed in.
            PublicClass.EditionName = Model.EditionName;

           
        }
        #endregion

        private void SelectionChangedAccountSet(object obj)
        {
            // The check reads AccountSetModel, not SelectedItem. An entry whose CodingAppId equals
            // the Normal_Manger value is refused with a warning and nothing else changes.
            if (AccountSetModel.CodingAppId == Convert.ToInt32(EnumStatus.Normal_Manger))
            {
                System.Windows.MessageBox.Show("超级管理员预留!无法新增或修改,请洽咨询负责人!", "警告信息", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            else
            {
                if (AccountSetModel.StartAppName == "站点配置管理(设置站点相关信息)")
                {
                    // Path and VirtualName must be stored in PublicClass first, because
                    // WriteInWebConfig and GetAccountSetListData both read them from there.
                    PublicClass.Path = AccountSetModel.StartAppFilePath;
                    PublicClass.VirtualName = AccountSetModel.StartAppName;
                    WriteInWebConfig();
                    int intReturn = GetAccountSetListData();
                    if (intReturn == Convert.ToInt32(EnumStatus.OK))
                    {

                        // This message depends only on rows being found; the list itself may still
                        // be filling on the dispatcher when it appears.
                        CustomMessageBox.Show("系统运行中!", CustomMessageBoxButton.OK, CustomMessageBoxIcon.Warning);
                    }
                }
                else
                {
                    // For any other entry, nothing is written or reloaded; only the current shared
                    // virtual name is copied to the bound property.
                    VirtualName = PublicClass.VirtualName;
                }
            }
            
        }


        #region Add编辑命令
        /// <summary>
        /// These four commands call the handlers _Add, _Edit, _Delete and _Update.
        /// </summary>
        public ICommand AddAccountSetCommand { get { return new RelayCommand(_Add); } }
        public ICommand EditAccountSetCommand { get { return new RelayCommand(_Edit); } }
        public ICommand DeleteAccountSetCommand { get { return new RelayCommand(_Delete); } }
        public ICommand UpdateAccountSetCommand { get { return new RelayCommand(_Update); } }
        #endregion
    }
}
