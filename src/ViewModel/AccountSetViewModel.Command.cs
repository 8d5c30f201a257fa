using System;
using WLTDAL;
using WLTServer.Command;
using WLTServer.Core.Helper;
using Lierda.WPFHelper;

namespace WLTServer.ViewModel
{
    public partial class AccountSetViewModel
    {
        #region 初始化
        /// <summary>
        /// 注册提示，站点列表，账套列表
        /// </summary>
        private void Initialize()
        {
            // Order: registration tips, then the site list, then the account sets.
            ShowRegistrationTips();
            // 与页面上站点列表的显示条件相同
            if (PublicClass.IsIISsupported == "7.0")
            {
                OptVirtualDirectory();
            }
            GetAccountSetListData();
        }
        #endregion

        #region 新增、编辑、删除、刷新
        private void _Add(object obj)
        {
            // Switches the page on the UI thread.
            DispatcherHelper.Invoke(WindowHelper.ShowPageAddAccountSet);
        }

        private void _Edit(object obj)
        {
            try
            {
                // A failure is logged and shown, and the list is refreshed in either case.
                EditionNameCheck(SelectedItem);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("错误", "错误信息:", ex.ToString());
                CustomMessageBox.Show("编辑账套失败!" + Utils.GetExceptionHxMessage(ex), CustomMessageBoxButton.OK, CustomMessageBoxIcon.Warning);
            }
            GetAccountSetListData();
        }

        private void _Delete(object obj)
        {
            SetIntercalate SetIntercalate = new SetIntercalate();
            // Assumes an item is selected. The row is matched on server, database and StartAppName
            // together, and false means no row matched.
            if (SetIntercalate.DeleteAccountSet(SelectedItem.ServerName, SelectedItem.DataBaseName, SelectedItem.StartAppName) == false)
            {
                CustomMessageBox.Show("删除账套失败!", CustomMessageBoxButton.OK, CustomMessageBoxIcon.Warning);
            }
            // Refreshes whether or not the delete succeeded.
            GetAccountSetListData();
        }

        private void _Update(object obj)
        {
            GetAccountSetListData();
        }
        #endregion
    }
}
