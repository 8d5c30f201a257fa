using System;
using System.Configuration;
using System.Text;

namespace WLTServer.Core.Helper
{
    /// <summary>
    /// 程序的配置文件（WebAdm.exe.config）
    /// </summary>
    public static class ConfigManager
    {
        /// <summary>
        /// Opened on first access and then cached. Every reader and every Save share this one
        /// object, so unsaved changes are visible to all callers.
        /// </summary>
        private static Configuration configuration;

        public static Configuration Configuration
        {
            get
            {
                if (configuration == null)
                {
                    // Opens the config that belongs to this assembly's file, not the config of
                    // whichever assembly calls it.
                    configuration = ConfigurationManager.OpenExeConfiguration(typeof(ConfigManager).Assembly.Location);
                }
                return configuration;
            }
        }
    }

    public static class Utils
    {
        /// <summary>
        /// 异常信息，包括内部异常
        /// </summary>
        public static string GetExceptionHxMessage(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            // One line per exception, from the outer one down to the innermost. A null argument
            // gives an empty string.
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                sb.AppendLine(e.GetType().FullName + ": " + e.Message);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 字符串转为布尔值，无法转换时为false
        /// </summary>
        public static bool ToBool(this string value)
        {
            bool result;
            // Null, empty or any text other than true/false (case-insensitive) gives false.
            return bool.TryParse(value, out result) && result;
        }
    }
}
