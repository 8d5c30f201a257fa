using System;
using System.Diagnostics;
using System.IO;

namespace WLTServer.Core.Helper
{
    /// <summary>
    /// 日志，经 Trace 写入，由 SimpleLogTraceListener 落到日志文件
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// Defaults to a "Log" folder under the application base directory.
        /// </summary>
        public static string FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");

        public static int KeepDays = 30;

        public static void WriteLog(params string[] values)
        {
            Trace.WriteLine(string.Join(" ", values));
            // Flushing after every entry gets the line to the listener even if the process ends
            // soon after.
            Trace.Flush();
        }

        public static void WriteLogs(string code, string[] values)
        {
            Trace.WriteLine(code + " " + string.Join(" ", values));
            Trace.Flush();
        }
    }

    /// <summary>
    /// 每天一个日志文件，超过保留天数的文件被删除
    /// </summary>
    public class SimpleLogTraceListener : TraceListener
    {
        private readonly string folder;
        private readonly int keepDays;
        private readonly object locker = new object();

        public SimpleLogTraceListener(string folder, int keepDays)
        {
            this.folder = folder;
            this.keepDays = keepDays;
            Directory.CreateDirectory(folder);
            // Old files are removed only here, at construction, and by last write time rather than
            // by the date in the name. A file that ages past keepDays while the program runs stays
            // until the next start.
            foreach (FileInfo file in new DirectoryInfo(folder).GetFiles("*.log"))
            {
                if (file.LastWriteTime < DateTime.Now.AddDays(-keepDays))
                {
                    file.Delete();
                }
            }
        }

        public override void Write(string message)
        {
            // The lock serialises appends from different threads to the same day's file.
            lock (locker)
            {
                // The name follows yyyy-MM-dd, so a new file starts at the first write after
                // midnight.
                File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log"), message);
            }
        }

        public override void WriteLine(string message)
        {
            // Only the time is prefixed, because the date is already in the file name.
            Write(DateTime.Now.ToString("HH:mm:ss ") + message + Environment.NewLine);
        }
    }
}
