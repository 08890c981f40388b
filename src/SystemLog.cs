/*
 * Writes diagnostic text either as timestamped lines appended to a log file under the settings
 * folder or to the Windows Application event log. The Exception overloads all go through the
 * string WriteLine. WriteEvent falls back to that file when the event log write fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using sekaibrowser;

namespace SBCommon
{
    /// <summary>
    /// プログラム自身のログ (log フォルダ) とイベントログへの書き込み
    /// </summary>
    public static class SystemLog
    {
        public enum LOG_LEVEL
        {
            INFO,
            WARN,
            ERROR
        }

        private static readonly object _lock = new object();

        /// <summary>
        /// ログファイルのパス
        /// </summary>
        public static string LogFilePath
        {
            get { return Config.AppSettingsPath + "log\\" + Config.ProductName + ".log"; }
        }

        public static void WriteLine(Exception ex)
        {
            WriteLine(LOG_LEVEL.ERROR, ex);
        }

        public static void WriteLine(LOG_LEVEL level, Exception ex)
        {
            WriteLine(level, ex.ToString());
        }

        /// <summary>
        /// 日時とレベルを付けて一行追記する
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        public static void WriteLine(LOG_LEVEL level, string message)
        {
            // The lock keeps lines written from threads of this process from interleaving.
            lock (_lock)
            {
                Directory.CreateDirectory(Config.AppSettingsPath + "log\\");
                // Each line reads yyyy/MM/dd HH:mm:ss [LEVEL] message, where LEVEL is the enum
                // name, for example [WARN].
                File.AppendAllText(LogFilePath,
                    DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " [" + level + "] " + message + Environment.NewLine);
            }
        }

        /// <summary>
        /// Windows のアプリケーションイベントログに書く．書けない場合はログファイルへ
        /// </summary>
        /// <param name="ex"></param>
        public static void WriteEvent(Exception ex)
        {
            try
            {
                EventLog.WriteEntry(Config.ProductName, ex.ToString(), EventLogEntryType.Error);
            }
            catch
            {
                // Errors from the fallback are swallowed as well, so WriteEvent passes no
                // exception to its callers.
                try
                {
                    WriteLine(ex);
                }
                catch { }
            }
        }
    }
}
