// Stand-in for the maker's Axis.Log4NetLogger library: Log4NetConfigurationTemplate, written from its callers, handing on to log4net.
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using log4net.Config;

namespace Axis.Log4NetLogger
{
    /// <summary>
    /// A log4net configuration file whose {LogFolder} and {LogFileName} placeholders are filled in
    /// by Resolve. The file in the data directory wins over the one shipped beside the program.
    /// </summary>
    public class Log4NetConfigurationTemplate
    {
        private readonly string text;

        private Log4NetConfigurationTemplate(string text)
        {
            this.text = text;
        }

        public static Log4NetConfigurationTemplate GetConfigurationTemplate(string fileName, string dataDirectory)
        {
            string path = Path.Combine(dataDirectory, fileName);
            if (!File.Exists(path))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            }

            return new Log4NetConfigurationTemplate(File.ReadAllText(path));
        }

        public Log4NetConfigurationTemplate Resolve(string logFolder)
        {
            return Resolve(Assembly.GetEntryAssembly()?.GetName().Name ?? "log", logFolder);
        }

        public Log4NetConfigurationTemplate Resolve(string logFileName, string logFolder)
        {
            return new Log4NetConfigurationTemplate(text
                .Replace("{LogFolder}", logFolder)
                .Replace("{LogFileName}", logFileName));
        }

        public void Activate()
        {
            var document = new XmlDocument();
            document.LoadXml(text);
            XmlConfigurator.Configure(document.DocumentElement);
        }
    }
}
