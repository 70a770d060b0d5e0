using log4net;

namespace DataLibrary
{
    /// <summary>
    /// Выдает логгеры log4net. Настройка log4net - дело программы (ее .config).
    /// </summary>
    public static class LoggerFactory
    {
        public static ILog GetLogger(string name)
        {
            return LogManager.GetLogger(name);
        }
    }
}
