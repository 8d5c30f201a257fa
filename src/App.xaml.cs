/*
 * Sets up the server console when the WPF application starts: the trace output goes to a log file,
 * a few settings are read into the static PublicClass, and a second copy of the program running
 * from the same folder is caught. When IIS is not used, the companion WLTServer.exe in the run
 * folder is launched. OnStartup then loads the rest of the settings, the SQLite connection string
 * and the registration status, all of which the windows read from PublicClass.
 */
using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using WLTServer.Command;
using WLTServer.Core.Helper;
using DBUtility;
using Lierda.WPFHelper;
using Registration;

namespace WLTServer
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public App()
        {
        }
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Replaces any existing trace listeners, so Trace output from this point goes only to
            // the log file, which is kept for LogHelper.KeepDays.
            System.Diagnostics.Trace.Listeners.Clear();
            System.Diagnostics.Trace.Listeners.Add(new SimpleLogTraceListener(LogHelper.FilePath, LogHelper.KeepDays));

            //判断IIS服务是否运行
            Core.Helper.PublicClass.IsIISsupported = ConfigManager.Configuration.AppSettings.Settings["IsIISsupported"].Value;
            // RunAddress must be set before FirstInstance runs, because that method compares
            // process folders against it.
            Core.Helper.PublicClass.RunAddress  = Service.WLTServer.FileServerHelper.RunAddress();
            FirstInstance();
            try
            {
                #region 判断Windows服务是否运行
                // Any value that does not convert to true, including "false", takes this branch
                // and starts the separate service executable.
                if (ConfigManager.Configuration.AppSettings.Settings["IsIISsupported"].Value.ToBool() == false)//如果没有使用IIS则运行Windows服务
                {

                    const String relpath = @"WLTServer.exe";//Windows服务程序名称
                    string fullpath = Path.Combine(Core.Helper.PublicClass.RunAddress, relpath);
                    // If the executable is missing, nothing is launched, but the success message
                    // below is still written.
                    if (File.Exists(fullpath))
                    {
                        System.Diagnostics.Process.Start(fullpath);
                    }

                    LogHelper.WriteLog("App.Application_Startup", "Windows服务启动成功!");
                }
                #endregion
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                //记录系统异常
                using (System.Diagnostics.EventLog myEventLog = new System.Diagnostics.EventLog("Application", ".", "源文件服务程序"))
                {
                    // Only Win32Exception is handled here, for example when Process.Start cannot
                    // run the file, and it is written to the Windows Application event log.
                    myEventLog.WriteEntry(Utils.GetExceptionHxMessage(ex));
                }
            } 
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // base.OnStartup raises the Startup event, so the settings below are loaded only after
            // any Startup handlers have finished.
            base.OnStartup(e);

            //要执行服务器的源代码   
            InitRegisterFileClass();
        }

        /// <summary>
        /// 读取配置，设置程序数据库，向注册服务器取注册状态
        /// </summary>
        private void InitRegisterFileClass()
        {
            var settings = ConfigManager.Configuration.AppSettings.Settings;
            PublicClass.SystemName = settings["SystemName"].Value;
            PublicClass.port = settings["port"].Value;
            PublicClass.SqlServer = settings["SqlServer"].Value;
            PublicClass.SqlUser = settings["SqlUser"].Value;
            PublicClass.SqlPwd = settings["SqlPwd"].Value;
            PublicClass.SerVer = settings["SerVer"].Value;
            PublicClass.SerEdition = settings["SerEdition"].Value;
            PublicClass.ProductName = settings["ProductName"].Value;
            PublicClass.WindowMinimizing = settings["WindowMinimizing"].Value.ToBool();
            // Builds the database connection from RunAddress, so this line depends on that value
            // already having been set.
            DbHelperSQLite.connectionString = DbHelperSQLite.GetConnectionString("WebAdm", PublicClass.RunAddress);

            string registeredStatusType;
            // Asks the registration service for this product's state; the status and its type are
            // both stored for later use.
            PublicClass.RegisteredStatus = RegistrationServer.Query(PublicClass.ProductName, out registeredStatusType);
            PublicClass.RegisteredStatusType = registeredStatusType;
        }

        /// <summary>
        /// 只允许启动一个应用程序
        /// </summary>
        public void FirstInstance()
        {
            System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();//得到当前进程
            System.Diagnostics.Process[] processArr = System.Diagnostics.Process.GetProcesses();//获取当前所有进程
            // The count includes the current process, since it matches on its own name, path and
            // folder.
            Int16 iExist = 0;
            foreach (System.Diagnostics.Process process in processArr)
            {

                if (process.ProcessName.Equals(currentProcess.ProcessName))
                {
                    // A process must match on name, on full executable path and on folder before
                    // it is counted, so copies running from other folders are ignored.
                    if (process.MainModule.FileName.Equals(System.IO.Path.GetFullPath(currentProcess.MainModule.FileName)))//判断进程中是否有当前正在运行的进程，有返回true
                    {
                        //工作目录不一样
                        if (Core.Helper.PublicClass.RunAddress.Equals(Path.GetDirectoryName(process.MainModule.FileName)))
                        {
                            iExist++;
                        }
                    }
                }
            }
            // For example, one other copy in the same folder gives a count of 2, and the prompt is
            // shown; when this process is the only one, the count is 1.
            if ((iExist ) >1)     //判断该程序是否大于1运行中
            {
                if (System.Windows.MessageBox.Show("该应用程序已启动\r退出请选否!"
                    , "提示"
                    , MessageBoxButton.YesNo
                    , MessageBoxImage.Error
                    ) == MessageBoxResult.Yes)
                {
                    // Ends the process at once with exit code 0; answering No lets startup
                    // continue alongside the existing copy.
                    System.Environment.Exit(0);
                }

            }           
          
        }
    }
}
