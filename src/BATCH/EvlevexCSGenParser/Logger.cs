/*
 * Appends timestamped lines to a daily log file named after the given name. The date in the file
 * name is fixed when the Logger is built, so a run past midnight keeps writing to the earlier
 * file.
 */
using System;
using System.IO;

namespace EvlevexCSGenParser
{
    public class Logger
    {
        string strLogFile;

        public Logger(string strLogLocation, string strCardScheme)
        {
            strLogFile = Path.Combine(strLogLocation, strCardScheme + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
        }

        public void LogMsg(string strMsg)
        {
            File.AppendAllText(strLogFile, DateTime.Now.ToString("HH:mm:ss.fff") + " " + strMsg + Environment.NewLine);
        }
    }
}
