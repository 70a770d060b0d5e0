/*
 * Static helpers turn a millisecond Unix timestamp into local time, write text to a new file, and
 * show web error messages in dialogs, taken from a JSON globalErrors list when one is present.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SelleRio.Common;
using System.Net;
using System.IO;

namespace DataLibrary
{
    public static class Utils
    {

        public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            // Input counts milliseconds, so 1000 lands one second after the epoch before
            // conversion to local time.
            dateTime = dateTime.AddMilliseconds(unixTimeStamp).ToLocalTime();
            return dateTime;
        }

        public static void WriteFile(string fileName, string data)
        {
            // CreateNew throws an IOException when the file already exists, so an existing file is
            // not overwritten.
            StreamWriter writer = new StreamWriter(new FileStream(fileName, FileMode.CreateNew));
            writer.Write(data);
            writer.Close();
        }

        public static void HandleWebException(WebException ex)
        {
            var err = ex.Response == null ? null : JsonConvert.DeserializeObject<SimpleError>(ApiHelper.getBody(ex.Response as HttpWebResponse));
            // Falls back to the exception message when there is no response or the parsed body has
            // no globalErrors.
            foreach (var item in err?.GlobalErrors ?? new List<string> { ex.Message })
            {
                MessageBox.Show(item, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    class SimpleError
    {
        [JsonProperty("globalErrors")]
        public List<string> GlobalErrors { get; set; }

        [JsonProperty("success")]
        public bool Success { get; set; }
    }
}
