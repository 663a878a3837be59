/*
 * Registered as a singleton, it creates both schedulers eagerly in the constructor. The main
 * scheduler comes from Quartz's default factory settings. The system scheduler is built by
 * SchedulerBuilder from the quartz section of the running program's own configuration file, with
 * its instance name forced and no instance id override.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Xml;
using Abp.Dependency;
using Nito.AsyncEx;
using Quartz;
using Quartz.Impl;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Scheduling.Database;

namespace UiPath.Orchestrator.Scheduling.Configuration
{
    public class UiPathAbpQuartzConfiguration : IUiPathAbpQuartzConfiguration, ISingletonDependency
    {
        private readonly ISettingsProvider _settingsProvider;

        public UiPathAbpQuartzConfiguration(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
            // Blocks the constructor until Quartz's asynchronous default scheduler has been
            // created.
            Scheduler = AsyncContext.Run(() => StdSchedulerFactory.GetDefaultScheduler());
            SystemScheduler = GetScheduler(Constants.SystemSchedulerInstanceName);
        }

        public IScheduler Scheduler { get; }

        public IScheduler SystemScheduler { get; }

        private static NameValueCollection GetQuartzPropertiesFromFile()
        {
            // Reads the section from the executing program's configuration. A missing or empty
            // section ends in a ConfigurationErrorsException.
            string xml = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).Sections["quartz"]?.SectionInformation?.GetRawXml();

            if (string.IsNullOrEmpty(xml))
            {
                throw new ConfigurationErrorsException("Could not read the Quartz configuration from file.");
            }

            XmlDocument xmlDoc = XmlUtility.SafeLoadXml(xml);

            return new NameValueCollection(new NameValueSectionHandler().Create(null, null, xmlDoc.DocumentElement) as NameValueCollection);
        }

        private IScheduler GetScheduler(string schedulerName)
        {
            return new SchedulerBuilder(_settingsProvider, GetQuartzPropertiesFromFile, "default", schedulerName).Build();
        }
    }
}
