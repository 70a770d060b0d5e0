using System;
using System.IO;
using System.Xml.Serialization;

namespace DataLibrary
{
    public class Logger
    {
        public String path = ".\\logs";

        public Logger() { }

        public Logger(String path, bool enable)
        {
            this.path = path;
        }

        public void log(string message)
        {
            FileHelper.writeInfoToFile(path + "\\" + DateTime.Now.ToString("dd.MM.yyyy_hh.mm.ss.FFFFFFF") + ".log", message, FileMode.CreateNew);
        }

        public static Logger Instanse { get; set; } = new Logger();
    }
}
