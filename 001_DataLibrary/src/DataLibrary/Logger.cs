/*
 * Writes messages to timestamp-named .log files in a directory unless disabled, with a replaceable
 * shared instance.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace DataLibrary
{
    public class Logger
    {
        public String path = ".\\logs";

        public bool enable = true;

        public Logger() { }

        public Logger(String path, bool enable)
        {
            this.path = path;
            this.enable = enable;
        }

        public void log(string message)
        {
            if (!enable)
            {
                return;
            }
            // The file name joins path and the current local time to fractional seconds with a
            // backslash, so calls in different instants go to separate files.
            FileHelper.writeInfoToFile(path + "\\" + DateTime.Now.ToString("dd.MM.yyyy_HH.mm.ss.FFFFFFF") + ".log", message, FileMode.Append);
        }

        public static Logger Instanse { get; set; } = new Logger();
    }
}
