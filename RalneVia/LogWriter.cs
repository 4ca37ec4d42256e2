/*
 * Appends timestamped, level-tagged lines to one log file, under a lock shared by Initialize and
 * by every write. Initialize must run first; until then, writes are dropped. Before each append,
 * Rotate checks the file size and moves older files up one number.
 */
using System;
using System.IO;
using System.Text;

namespace Miranda.Utility.Log
{
    /// <summary>
    /// ログ出力 (時刻付きの行をフォルダ内のファイルに追記する)
    /// </summary>
    public static class LogWriter
    {
        private static readonly object lockObj = new object();
        private static string logFilePath;
        private static long maxFileSize;
        private static int backupCount;

        /// <summary>
        /// 初期化 (maxSizeMB を超えたファイルは .1 ～ .backupCount の旧ファイルへ回す)
        /// </summary>
        public static void Initialize(string folderPath, string fileName, int maxSizeMB, int backupCount)
        {
            lock (lockObj)
            {
                Directory.CreateDirectory(folderPath);
                LogWriter.logFilePath = Path.Combine(folderPath, fileName);
                // The value is cast to long first, because 2048 MB times 1024 × 1024 would
                // overflow an int.
                LogWriter.maxFileSize = (long)maxSizeMB * 1024 * 1024;
                LogWriter.backupCount = backupCount;
            }
        }

        public static void Log(string format, params object[] args)
        {
            Write("INFO", format, args);
        }

        public static void Error(string format, params object[] args)
        {
            Write("ERROR", format, args);
        }

        private static void Write(string level, string format, object[] args)
        {
            lock (lockObj)
            {
                // 初期化前の呼び出しは何もしない
                if (logFilePath == null)
                {
                    return;
                }
                // Any exception from formatting, rotating or appending is swallowed, so logging
                // does not throw into the caller.
                try
                {
                    // Without arguments the text is not formatted, so a message holding a lone
                    // brace is written as it is rather than raising a format error.
                    string message = (args == null || args.Length == 0) ? format : string.Format(format, args);
                    Rotate();
                    File.AppendAllText(logFilePath, string.Format("{0:yyyy/MM/dd HH:mm:ss.fff} [{1}] {2}\r\n", DateTime.Now, level, message), new UTF8Encoding(false));
                }
                catch
                {
                }
            }
        }

        private static void Rotate()
        {
            FileInfo logFile = new FileInfo(logFilePath);
            if (!logFile.Exists || logFile.Length < maxFileSize)
            {
                return;
            }
            // Example with backupCount 5: .5 is deleted, then .4 becomes .5 and so on down to .1
            // becoming .2, and the live file becomes .1. With a count of 0, the live file is
            // simply deleted.
            File.Delete(logFilePath + "." + backupCount);
            for (int i = backupCount - 1; i >= 1; i--)
            {
                if (File.Exists(logFilePath + "." + i))
                {
                    File.Move(logFilePath + "." + i, logFilePath + "." + (i + 1));
                }
            }
            if (backupCount > 0)
            {
                File.Move(logFilePath, logFilePath + ".1");
            }
            else
            {
                File.Delete(logFilePath);
            }
        }
    }
}
