// Stand-in for the maker's common library: the error log the workers write from their catch blocks.
using System;
using System.IO;

namespace Nature.Common
{
    public static class Logger
    {
        public enum LEVEL
        {
            ERROR
        }

        private static readonly object sync = new object();

        /// <summary>
        /// Appends one time-stamped line to log.txt beside the running program.
        /// </summary>
        public static void Log(LEVEL level, string title, string message)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt");
            lock (sync)
            {
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + level + "] " + title + " " + message + Environment.NewLine);
            }
        }
    }
}
