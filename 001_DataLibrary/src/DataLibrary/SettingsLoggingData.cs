/*
 * Holds logging settings with both flags on by default and no path set; Default returns a new
 * instance each call.
 */
namespace DataLibrary
{
    public class SettingsLoggingData
    {
        public bool Logging { get; set; } = true;
        public bool LoggingBeside { get; set; } = true;

        public string LoggingPath { get; set; }

        public static SettingsLoggingData Default()
        {
            return new SettingsLoggingData();
        }
    }
}
