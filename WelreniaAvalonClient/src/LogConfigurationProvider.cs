using System.IO;
using System.Reflection;

namespace Welrenia.Avalon.Client
{
    public class LogConfigurationProvider
    {
        public string Log4NetConfigurationPath { get; }

        public LogConfigurationProvider()
        {
            Log4NetConfigurationPath = GetConfigurationFile();
        }

        /// <summary>
        /// The path is built from the executable's folder, so it does not depend on the working
        /// directory.
        /// </summary>
        string GetConfigurationFile()
        {
            var executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var fileName = "log4net.config";
            return Path.Combine(executablePath, fileName);
        }
    }
}
