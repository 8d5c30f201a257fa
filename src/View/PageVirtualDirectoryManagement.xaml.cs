using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using DBUtility;
using WLTDAL;
using WLTServer.Command;
using WLTServer.Core.Helper;
using WLTServer.Model;

namespace WLTServer.View
{
    /// <summary>
    /// PageVirtualDirectoryManagement.xaml 的交互逻辑
    /// </summary>
    public partial class PageVirtualDirectoryManagement : Page
    {
        public PageVirtualDirectoryManagement()
        {
            InitializeComponent();
        }

        #region 虚拟目录列表
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            VirtualDirectoryHelper VD = new VirtualDirectoryHelper();
            // The argument is "-1" joined directly to the server and product names, with no
            // separator. Tables[0] must exist, and every one of its columns is decrypted with
            // DataKey.
            DataTable dt = DESEncrypt.DataTableDecrypt(VD.GetSitesList_Different("-1" + PublicClass.SqlServer + PublicClass.ProductName).Tables[0]);
            List<IISModel> list = new List<IISModel>();
            foreach (DataRow row in dt.Rows)
            {
                // Each of these columns must be in the result, or the row indexer throws
                // ArgumentException.
                list.Add(new IISModel
                {
                    sqlserver = PublicClass.SqlServer,
                    VirtualName = row["VirtualName"].ToString(),
                    PhysicalPath = row["PhysicalPath"].ToString(),
                    CorporateName = row["CorporateName"].ToString(),
                    put = row["put"].ToString(),
                    Domain = row["Domain"].ToString(),
                    Remark = row["Remark"].ToString(),
                    Object2 = row["Object2"].ToString()
                });
            }
            // The list is rebuilt from the database on every load.
            dgVirtualDirectory.ItemsSource = list;
        }
        #endregion

        #region 新增、修改
        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Null tells the add page to create a new directory.
            WindowHelper.EditVirtualDirectory = null;
            WindowHelper.ShowPageAddVirtualDirectory();
        }

        private void BtnEdit_Click(object sender, RoutedEventArgs e)
        {
            IISModel item = dgVirtualDirectory.SelectedItem as IISModel;
            if (item == null)
            {
                MessageBox.Show("请选择要修改的虚拟目录!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // PageAVDViewModel copies fields from this object, so editing there does not change
            // the grid item.
            WindowHelper.EditVirtualDirectory = item;
            WindowHelper.ShowPageAddVirtualDirectory();
        }
        #endregion
    }
}
