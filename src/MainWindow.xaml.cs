/*
 * Main console window: one Frame hosts every page, and the constructor gives WindowHelper
 * delegates that navigate this Frame, so any code calling WindowHelper switches pages here. The
 * window can be hidden to the tray icon instead of closing, depending on
 * PublicClass.WindowMinimizing. The tray double-click and the open-panel command bring it back by
 * making it visible and then restoring and activating it on a later dispatcher pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WLTServer.Command;
using WLTServer.Core.Helper;
using WLTServer.View;
using MahApps.Metro.Controls;
using System.ComponentModel;

namespace WLTServer
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// True until the first hide-to-tray, so the balloon tip for closing is shown only once per
        /// run.
        /// </summary>
        bool IsWindowMinimizingInfo = true;

        public MainWindow()
        {
            InitializeComponent();

            // Each call creates a new page instance, so a page's state is not kept between visits.
            WindowHelper.ShowPageAddAccountSet = new Action(() => { Frame.Navigate(new PageAddAccountSet()); });
            WindowHelper.ShowPageAccountSetManagement = new Action(() => { Frame.Navigate(new PageAccountSetManagement()); });
            WindowHelper.ShowPageVirtualDirectoryManagement = new Action(() => { Frame.Navigate(new PageVirtualDirectoryManagement()); });
            WindowHelper.ShowPageAddVirtualDirectory = new Action(() => { Frame.Navigate(new PageAddVirtualDirectory()); });
            WindowHelper.ShowPageDBConfig = new Action(() => { Frame.Navigate(new PageDBConfig()); });

            // Opens the account set management page first when the window is created.
            WindowHelper.ShowPageAccountSetManagement();
        }

        #region 菜单
        private void DatabaseConfig_Click(object sender, RoutedEventArgs e)
        {
            WindowHelper.ShowPageDBConfig();
        }

        private void BtnSetting_Click(object sender, RoutedEventArgs e)
        {
            WindowHelper.ShowPageAccountSetManagement();
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            // Shows the system name, version and edition that App loaded from the configuration.
            MessageBox.Show(PublicClass.SystemName + "\r版本：" + PublicClass.SerVer + "\r版本序号：" + PublicClass.SerEdition, "关于", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        #endregion


        void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //最小化到托盘时的提示信息  
            myNotifyIcon.ShowBalloonTip(Core.Helper.PublicClass.SystemName, "软件已最小化到托盘。",
                Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
        }

        private void MetroWindow_StateChanged(object sender, EventArgs e)
        {
        }
        #region 打开界面按钮  
        private void OpenPanel_Click(object sender, EventArgs e)
        {
            // Undoes the hide done in MetroWindow_Closing, which also removed the window from the
            // taskbar.
            this.ShowInTaskbar = true;
            if (this.Visibility != Visibility.Visible)
            {
                this.Visibility = Visibility.Visible;
            }
            // Restoring and activating are queued at Background priority, so they run after the
            // visibility change has been handled.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background
                , new Action(() =>
                {
                    this.WindowState = WindowState.Normal;
                    this.Activate();
                }));
        }
        #endregion

        #region 退出
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // Environment.Exit ends the process straight away, so the Closing handler and its
            // hide-to-tray logic do not run.
            System.Environment.Exit(0);
        }
        #endregion

        #region 关闭窗口
        private void MetroWindow_Closing(object sender, CancelEventArgs e)
        {
            if (Core.Helper.PublicClass.WindowMinimizing == true)
            {
                // Cancelling the close keeps the window object alive, so it can be shown again
                // from the tray.
                e.Cancel = true;
                this.Hide();
                this.ShowInTaskbar = false;
                if (IsWindowMinimizingInfo)
                {
                    myNotifyIcon.ShowBalloonTip("系统提示", "软件已最小化到托盘了。单击此图标开启控制台"
                    , Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
                    IsWindowMinimizingInfo = false;
                }
            }
            else
            {
                // When hiding to the tray is turned off, closing the window ends the whole
                // process, not just this window.
                System.Environment.Exit(0);
            }

        }
        #endregion

        
        #region 托盘双击打开主界面
        private void MyNotifyIcon_TrayMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Unlike OpenPanel_Click this leaves ShowInTaskbar unchanged, so after a hide-to-tray
            // the restored window stays out of the taskbar.
            if (this.Visibility != Visibility.Visible)
            {
                this.Visibility = Visibility.Visible;
            }
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                this.WindowState = WindowState.Normal;
                this.Activate();
            }));
        }
        #endregion
    }
}
