using System.IO;

namespace Service.WLTServer
{
    public static class FileServerHelper
    {
        /// <summary>
        /// 正在运行的程序所在的目录
        /// </summary>
        public static string RunAddress()
        {
            // Uses the process's main module, so this is the exe's folder even when called from a
            // library.
            return Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
        }
    }
}
