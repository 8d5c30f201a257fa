/*
 * WPF page code-behind that adds a new IIS virtual directory, or edits an existing one, for a
 * chosen website. On load it fills the site list from IISManger; when
 * WindowHelper.EditVirtualDirectory is set, it also keeps that entry's old name, path, remark and
 * Object2 for use at save time. Typing a name fills in a suggested physical path. On save, edit
 * mode first renames the entry through SetIntercalate, empties and removes the old folder, and
 * calls CreateUserIIS. Both modes then create the directory with TryCreate, write an encrypted
 * database connection into its Web.config, and store the record through VirtualDirectoryHelper.
 */
using DBUtility;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using WLTDAL;
using WLTServer.Command;
using WLTServer.Core.Helper;
using WLTServer.Model;
using WLTServer.ViewModel;
using WltIISManger;

namespace WLTServer.View
{
    /// <summary>
    /// PageAddVirtualDirectory.xaml 的交互逻辑
    /// </summary>
    public partial class PageAddVirtualDirectory : Page
    {
        private DESEncrypt des = new DESEncrypt();
        WindowHelper WH = new WindowHelper();

        /// <summary>
        /// Old name, path, remark and Object2 of the entry being edited, captured once in
        /// Page_Loaded. They stay empty when adding, and BtnSave_Click reads them only in edit
        /// mode.
        /// </summary>
        string VirtualName = string.Empty;
        string Path = string.Empty;
        string Remark = string.Empty;
        string Object2 = string.Empty;


        public PageAddVirtualDirectory()
        {
            InitializeComponent();
            // The view model is built from the entry being edited, which is null when adding.
            this.DataContext = new PageAVDViewModel(WindowHelper.EditVirtualDirectory);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The empty-list check makes the site list load and the edit values get captured only
            // once, so coming back to the page doesn't add duplicate sites.
            if (cbWebSiteName.Items.Count == 0)
            {
                GetAllSiteList();

                if (WindowHelper.EditVirtualDirectory != null)
                {
                    VirtualName = WindowHelper.EditVirtualDirectory.VirtualName;
                    Path = WindowHelper.EditVirtualDirectory.PhysicalPath;
                    Remark = WindowHelper.EditVirtualDirectory.Remark;
                    Object2 = WindowHelper.EditVirtualDirectory.Object2;
                }
                else
                {
                    // When adding, the first site is preselected so the save check on SelectedItem
                    // passes whenever IIS reported at least one site.
                    cbWebSiteName.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// 获取网站列表
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private void GetAllSiteList()
        {
            ArrayList list = IISManger.GetAllWebSite();
            // An empty list is taken to mean IIS is not installed, and the user is told so.
            if (list.Count > 0)
            {
                foreach (string item in list)
                {
                    cbWebSiteName.Items.Add(item);
                }
            }
            else
            {
                System.Windows.MessageBox.Show("系统检测到没有安装IIS,请先安装IIS");
            }
        }
        /// <summary>
        /// 虚拟目录名称修改时同时修改物理路径
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtVDName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string StrNew = baseDirectory.TrimEnd('\\');
                // The path is a sibling of the application folder. For example, a base directory
                // "C:\App\bin\" is trimmed to "C:\App\bin", cut at its last backslash to "C:\App",
                // and name "site1" gives "C:\App\site1". If the base directory has no backslash,
                // LastIndexOf returns -1 and Substring throws.
                txtPhysicalPath.Text = StrNew.Substring(0, StrNew.LastIndexOf('\\')) + "\\" + txtVDName.Text.Trim();
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 保存虚拟目录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {


            if (txtVDName.Text == "")
            {
                System.Windows.MessageBox.Show("虚拟目录名称不能为空!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                Regex regex = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z0-9_-]*$");
                // The name is checked after trimming and may contain only ASCII letters, digits,
                // underscores and hyphens.
                if ((regex.IsMatch(txtVDName.Text.Trim()) == false))
                {
                    System.Windows.MessageBox.Show("虚拟目录名称字符不合法!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else if (txtCorporateName.Text.Trim().Length == 0)
                {
                    System.Windows.MessageBox.Show("单位名称不能为空!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);

                }
                else if (cbWebSiteName.SelectedItem == null)
                {
                    System.Windows.MessageBox.Show("系统检测到没有安装IIS,请先安装IIS");
                }
                else
                {
                    string result = "";
                    SetIntercalate setIntercalate = new SetIntercalate();
                    IISModel iISModel = new IISModel();

                    iISModel.sqlserver = PublicClass.SqlServer;
                    iISModel.VirtualName = txtVDName.Text.Trim();
                    iISModel.PhysicalPath = txtPhysicalPath.Text.Trim();
                    iISModel.CorporateName = txtCorporateName.Text.Trim();
                    // This sets the model's put text from the server and edition values around a
                    // fixed label.
                    iISModel.put = PublicClass.SerVer + "新增虚拟目录" + PublicClass.SerEdition;
                    // A site is selected here (checked above), so SelectedItem is not null.
                    iISModel.Domain = cbWebSiteName.SelectedItem.ToString();



                    try
                    {



                        VirtualDirectoryHelper VHelper = new VirtualDirectoryHelper();
                        // The physical path is checked here, inside the try, because the user may
                        // have changed the suggested path by hand.
                        if (string.IsNullOrWhiteSpace(iISModel.PhysicalPath))
                        {
                            System.Windows.MessageBox.Show("物理路径不能为空!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        if (WindowHelper.EditVirtualDirectory != null)
                        {
                            int count = VHelper.Count(VirtualName);

                            // When the rename fails, the method returns before the old folder is
                            // deleted and before TryCreate.
                            if (setIntercalate.UpdateVirtualName(VirtualName, iISModel.VirtualName) == false)
                            {
                                System.Windows.MessageBox.Show("虚拟目录创建失败!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }

                            #region 删除原物理目录

                            // The old folder's contents are deleted entry by entry: subfolders
                            // recursively, files one by one. The folder is then removed with the
                            // non-recursive Directory.Delete, which needs it to be empty by that
                            // point.
                            if (Directory.Exists(Path))
                            {
                                string[] array = Directory.GetFileSystemEntries(Path);

                                for (int j = 0; j < array.Length; j++)
                                {
                                    string str = array[j];
                                    if (Directory.Exists(str))
                                    {
                                        Directory.Delete(str, true);
                                    }
                                    else if (File.Exists(str))
                                    {
                                        File.Delete(str);
                                    }
                                }
                                Directory.Delete(Path);
                            }

                            #endregion

                            // A blank Object2 falls back to a fixed default user label before
                            // CreateUserIIS is called.
                            if (string.IsNullOrWhiteSpace(Object2) == true)
                            {
                                Object2 = "Web用户";
                            }

                            IISManger.CreateUserIIS(Object2, VirtualName);
                            // In this method, result is set only in edit mode. Below, it picks the
                            // "modified" message instead of the "added, go back?" prompt.
                            result = "新增成功!";
                        }


                        // Both modes reach this call. Any result other than returnValue.真 is
                        // treated as a duplicate, and the method stops before Web.config is
                        // written or the record is saved.
                        returnValue rs = IISManger.TryCreate(cbWebSiteName.SelectedItem.ToString().Trim(), txtVDName.Text.Trim(), iISModel.PhysicalPath); //创建基本虚拟目录

                        if (rs != returnValue.真)
                        {
                            System.Windows.MessageBox.Show("数据库中已存在这个虚拟目录!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            DirectoryInfo D = new DirectoryInfo(iISModel.PhysicalPath);
                            bool a = Directory.Exists(iISModel.PhysicalPath);
                        }), new object[0]);

                        // Web.config is written before the record is saved. WriteInWebConfig shows
                        // its own failures rather than throwing them, so InsertOrUpdate still runs.
                        WriteInWebConfig(iISModel);

                        // The record is saved after the IIS directory exists, so a failed
                        // TryCreate leaves no stored entry.
                        VHelper.InsertOrUpdate(iISModel);
                        if (result == "新增成功!")
                        {
                            System.Windows.MessageBox.Show("修改成功!", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                        // After a new directory is added, answering Yes returns to the management
                        // page. Otherwise the page stays open.
                        if (System.Windows.MessageBox.Show("新增成功!是否返回虚拟目录管理?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            WindowHelper.SwitchPage(WindowHelper.ShowPageVirtualDirectoryManagement);
                        }
                    }
                    catch (Exception ex)
                    {
                        // This exception is recognised only by its message text. Any other
                        // exception has its message shown as is.
                        if (ex.Message.Contains("申请的操作无效。当 EnableWritePermissions 为 false 时无法读取或修改 '"))
                        {
                            System.Windows.MessageBox.Show("物理路径盘内存在‘保留内存’跳过‘恢复盘内存’操作直接重启电脑?", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("" + ex.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 写入到Web.Config数据库配置文件里
        /// </summary>
        /// <param name="Model">Model</param>
        private void WriteInWebConfig(IISModel Model)
        {
            InstallData installData = new InstallData();
            // The six entries alternate keys and values: Server, uid and pwd, each followed by its
            // PublicClass setting.
            string[] textGet = new string[6];
            textGet[0] = "Server";
            textGet[1] = PublicClass.SqlServer;
            textGet[2] = "uid";
            textGet[3] = PublicClass.SqlUser;
            textGet[4] = "pwd";
            textGet[5] = PublicClass.SqlPwd;
            // The combined string from SetComplex is DES-encrypted, and only the encrypted text is
            // passed on to be written into Web.config.
            string str1 = des.Encrypt(NodeSelectHelper.SetComplex(textGet), @"YOUR_DES_KEY");
            try
            {
                // A false return and an exception are both reported to the user; the caller
                // continues either way.
                if (PathHelper.ModifyWebConfigAboutDataBaseConfig(installData, Model.PhysicalPath, str1, PublicClass.SerVer) == false)
                {
                    System.Windows.MessageBox.Show("数据库配置文件Web.Config配置失败，请手动修改!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with its message and then shown as the same warning a
                // false return gives, so the caller carries on.
                LogHelper.WriteLogs("修改Web.Config失败", new string[] { "失败信息：", ex.Message });
                System.Windows.MessageBox.Show("数据库配置文件Web.Config配置失败，请手动修改!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
