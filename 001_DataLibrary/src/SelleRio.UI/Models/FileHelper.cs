/*
 * File helpers: writeInfoToFile creates the folder part taken from the last backslash and then
 * writes the text with the given FileMode; readAllData returns a file's whole content.
 */
using System;
using System.IO;

namespace DataLibrary
{
    public class FileHelper
    {
        public static void writeInfoToFile(string fileName, string info, FileMode fileMode)
        {
            int index = fileName.LastIndexOf("\\");
            // index > 0 skips names with no backslash or a leading one, so only paths with a
            // folder part create directories.
            if (index > 0)
            {
                Directory.CreateDirectory(fileName.Substring(0, index));
            }
            StreamWriter sw = new StreamWriter(new FileStream(fileName, fileMode));
            sw.Write(info);
            sw.Close();
        }

        public static string readAllData(string fileName)
        {
            StreamReader sr = new StreamReader(new FileStream(fileName, FileMode.Open));
            string res = sr.ReadToEnd();
            sr.Close();
            return res;
        }
    }
}
