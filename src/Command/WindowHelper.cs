using System;
using System.Diagnostics;
using WLTServer.Core.Helper;
using WLTServer.Model;

namespace WLTServer.Command
{
    /// <summary>
    /// 页面切换与公共操作
    /// </summary>
    public class WindowHelper
    {
        #region 页面切换（由 MainWindow 设置）
        /// <summary>
        /// Each action is null until MainWindow assigns it, and callers invoke it directly, so
        /// calling one before then throws NullReferenceException.
        /// </summary>
        public static Action ShowPageAddAccountSet;
        public static Action ShowPageAccountSetManagement;
        public static Action ShowPageVirtualDirectoryManagement;
        public static Action ShowPageAddVirtualDirectory;
        public static Action ShowPageDBConfig;

        /// <summary>
        /// 要修改的虚拟目录，null 为新增
        /// </summary>
        public static IISModel EditVirtualDirectory;

        /// <summary>
        /// 在界面线程上切换页面
        /// </summary>
        public static void SwitchPage(Action action)
        {
            // Dispatcher.Invoke blocks the calling thread until the action has finished on the UI
            // thread.
            Lierda.WPFHelper.DispatcherHelper.Invoke(action);
        }
        #endregion

        #region 授权检查
        /// <summary>
        /// 保存账套前的授权检查：配置文件中的授权信息，再是产品注册状态
        /// </summary>
        public string Info
        {
            get
            {
                // Each row pairs a config key with the code returned when that key is absent or
                // empty. Rows are checked in order, so the first missing key decides the result.
                string[,] settings =
                {
                    { "AuthorizationId", "500007" },
                    { "AuthorizationSerial", "500008" },
                    { "InstallPath", "月结账套" },
                    { "OuterServerAddress", "500027" },
                    { "InnerServerAddress", "1" }
                };
                for (int i = 0; i < settings.GetLength(0); i++)
                {
                    var setting = ConfigManager.Configuration.AppSettings.Settings[settings[i, 0]];
                    if (setting == null || string.IsNullOrEmpty(setting.Value))
                    {
                        return settings[i, 1];
                    }
                }
                // Registration is checked only after every key above is present.
                if (PublicClass.RegisteredStatus == false)
                {
                    return "2";
                }
                return "Successed";
            }
        }
        #endregion

        #region 执行命令
        /// <summary>
        /// 在cmd.exe中执行命令，返回它输出的第一行
        /// </summary>
        public string DoDosCommand(string command)
        {
            // Input and output are redirected so the command can be written in and the output read
            // back, and no console window appears.
            ProcessStartInfo info = new ProcessStartInfo("cmd.exe")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            using (Process process = Process.Start(info))
            {
                process.StandardInput.WriteLine(command);
                // The output stream only closes when cmd.exe exits, so without "exit" the
                // ReadToEnd call below would never return.
                process.StandardInput.WriteLine("exit");
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Splitting on CR and LF separately leaves empty entries between them. Those and
                // whitespace-only lines are skipped, and an empty string is returned when no line
                // has text.
                foreach (string line in output.Split('\r', '\n'))
                {
                    if (line.Trim().Length > 0)
                    {
                        return line.Trim();
                    }
                }
                return string.Empty;
            }
        }
        #endregion
    }
}
