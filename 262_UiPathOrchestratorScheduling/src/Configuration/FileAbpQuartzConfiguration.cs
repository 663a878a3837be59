/*
 * Supplies two Quartz schedulers whose settings come from the quartz section of a configuration
 * file at a given path, not from the running program's own configuration. Each scheduler property
 * builds its scheduler on first access through SchedulerBuilder and passes the file reader as a
 * callback, so the file is opened and parsed once for each scheduler built. The two schedulers
 * differ only in instance name. They share the optional instance id and the connection name used
 * to resolve the database connection string.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Xml;
using Quartz;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Scheduling.Database;

namespace UiPath.Orchestrator.Scheduling.Configuration
{
    /// <summary>
    /// IAbpQuartzConfiguration implementation that reads the Quartz configuration from a given file.
    /// </summary>
    public class FileAbpQuartzConfiguration : IUiPathAbpQuartzConfiguration
    {
        private const string DefaultConnectionName = "default";  // Provide default Orchestrator connection. 
        private const string QuartzSectionName = "quartz";
        private readonly string _configFilePath;
        private readonly string _instanceId;
        private readonly ISettingsProvider _settingsProvider;
        /// <summary>
        /// Built on the first read of the matching property and reused afterwards; it stays null
        /// until then.
        /// </summary>
        private IScheduler _scheduler;
        private IScheduler _systemScheduler;

        public FileAbpQuartzConfiguration(ISettingsProvider settingsProvider, string configFilePath, string instanceId = null)
        {
            _settingsProvider = settingsProvider;
            _configFilePath = configFilePath ?? throw new ArgumentNullException(nameof(configFilePath));
            // A null instance id leaves any instanceId value in the file as it is.
            _instanceId = instanceId;
        }

        public IScheduler Scheduler => _scheduler ??= GetScheduler(Constants.SchedulerInstanceName);

        public IScheduler SystemScheduler => _systemScheduler ??= GetScheduler(Constants.SystemSchedulerInstanceName);

        private IScheduler GetScheduler(string instanceName)
        {
            return new SchedulerBuilder(_settingsProvider, GetQuartzPropertiesFromFile, DefaultConnectionName, instanceName, _instanceId).Build();
        }

        private NameValueCollection GetQuartzPropertiesFromFile()
        {
            var exeConfigFileMap = new ExeConfigurationFileMap { ExeConfigFilename = _configFilePath };
            // A missing section, or one without section information, gives null here, and that
            // null leads to the error below rather than a null reference.
            string xml = ConfigurationManager.OpenMappedExeConfiguration(exeConfigFileMap, ConfigurationUserLevel.None).Sections[QuartzSectionName]?.SectionInformation?.GetRawXml();

            if (string.IsNullOrEmpty(xml))
            {
                throw new ConfigurationErrorsException("Could not read the Quartz configuration from file.");
            }

            XmlDocument xmlDoc = XmlUtility.SafeLoadXml(xml);

            // The section's key/value entries are copied into a new collection, which
            // SchedulerBuilder then edits in place.
            return new NameValueCollection(new NameValueSectionHandler().Create(null, null, xmlDoc.DocumentElement) as NameValueCollection);
        }
    }
}
