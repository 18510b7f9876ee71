/*
 * Buffers timestamped log lines in memory and appends them to a daily file on Flush.
 * InitGalvozaLogger must run first, since Log and Flush use the builder and path it creates.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace DashEditor.Utils
{
    public static class GalvozaLogger
    {
        private static String logFilePath;
        private static StringBuilder sb;

        public static void InitGalvozaLogger()
        {
            // The relative file name follows month-day-year from the local date and resolves
            // against the current working directory.
            logFilePath = "DashEditorLog-" + DateTime.Today.ToString("MM-dd-yyyy") + ".log";
            sb = new StringBuilder();
        }

        public static void Log(String strLog)
        {            
            // Only buffers; nothing reaches disk until Flush. The time stamp is the UTC time of
            // day, while the file name uses the local date.
            sb.Append(DateTime.UtcNow.TimeOfDay.ToString() + " : " + strLog + Environment.NewLine);
        }

        public static void Flush()
        {            
            // AppendAllText creates the file if needed. Clearing afterwards keeps the next Flush
            // from writing the same lines twice.
            File.AppendAllText(logFilePath, sb.ToString());
            sb.Clear();
        }
    }
}
