/*
 * Turns a reader of raw Quartz properties into a scheduler instance. Build calls the reader and
 * fills in the data source's connection string. It then forces the instance name and id, hands the
 * collection to Quartz's standard factory and blocks until the asynchronous creation finishes. The
 * collection the reader returns is changed in place.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using Abp.Threading;
using Quartz;
using Quartz.Impl;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Scheduling.Configuration
{
    internal class SchedulerBuilder
    {
        private readonly ISettingsProvider _settingsProvider;
        private readonly Func<NameValueCollection> _propertiesReader;
        private readonly string _connectionName;
        private readonly string _instanceName;
        private readonly string _instanceId;

        public SchedulerBuilder(ISettingsProvider settingsProvider, Func<NameValueCollection> propertiesReader, string connectionName, string instanceName, string instanceId = null)
        {
            _settingsProvider = settingsProvider;
            _propertiesReader = propertiesReader;
            _connectionName = connectionName;
            _instanceName = instanceName;
            _instanceId = instanceId;
        }

        public IScheduler Build()
        {
            var properties = _propertiesReader();
            AppendConnectionStringInfo(properties);
            OverrideProperties(properties);
            return AsyncHelper.RunSync(() => new StdSchedulerFactory(properties).GetScheduler());
        }

        private void OverrideProperties(NameValueCollection properties)
        {
            string instanceName = _instanceName ?? string.Empty;
            // A null name becomes an empty string, and the instance id below is built from it as
            // well.
            properties["quartz.scheduler.instanceName"] = instanceName;

            if (!string.IsNullOrEmpty(_instanceId))
            {
                // For example, instance id "node1" with the name UiPathQuartzScheduler gives
                // "node1-UiPathQuartzScheduler", so the two schedulers on one node get different
                // ids.
                properties["quartz.scheduler.instanceId"] = $"{_instanceId}-{instanceName}";
            }
        }

        private void AppendConnectionStringInfo(NameValueCollection properties)
        {
            string connectionStringKey = $"quartz.dataSource.{_connectionName}.connectionString";
            string connectionStringNameKeyKey = $"quartz.dataSource.{_connectionName}.connectionStringName";

            var connectionString = properties[connectionStringKey];
            var connectionStringName = properties[connectionStringNameKeyKey];
            // A connection string written directly in the configuration takes precedence, and the
            // name entry is then not used.
            if (!string.IsNullOrEmpty(connectionString))
            {
                return;
            }

            if (string.IsNullOrEmpty(connectionStringName))
            {
                throw new ConfigurationErrorsException($"Neither {connectionStringKey} nor {connectionStringNameKeyKey} keys are set in the configuration file");
            }

            // Otherwise the name is resolved through the settings provider. The name entry is then
            // set to null, which leaves the resolved string as the data source's connection
            // setting.
            properties.Add(connectionStringKey, _settingsProvider.GetConnectionString(connectionStringName));
            properties[connectionStringNameKeyKey] = null;
        }
    }
}
