/*
 * Holds one instance of each Studio API registration type in a static dictionary keyed by type.
 * RegisterAllApis creates and initializes the instances in a fixed order. GetApi<T> returns the
 * stored instance, or throws NotSupportedException if T was never registered.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Activities.Api;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    internal static class StudioApiRegistry
    {
        private static readonly Dictionary<Type, ApiRegistrationBase> _registations = new Dictionary<Type, ApiRegistrationBase>();

        public static T GetApi<T>() where T : ApiRegistrationBase
        {
            if (!_registations.ContainsKey(typeof(T)))
            {
                throw new NotSupportedException($"Unknown API registration: {typeof(T)}");
            }
            return (T)_registations[typeof(T)];
        }

        public static void RegisterAllApis(IWorkflowDesignApi api)
        {
            // A null api registers nothing, so every later GetApi call throws.
            if (api is null)
            {
                return;
            }
            RegisterAndInit<AnalyzerConfigurationApiRegistration>(api);
            RegisterAndInit<AnalyzerTrackingRuleConfiguration>(api);
            RegisterAndInit<DesignersForPortableApiRegistration>(api);
            RegisterAndInit<ExcelAddInInstallerApiRegistration>(api);
            RegisterAndInit<ScopedActivitiesServiceApiRegistration>(api);
            RegisterAndInit<WindowOperationsApiRegistration>(api);
            RegisterAndInit<SmartPathsHelperApiRegistration>(api);
            RegisterAndInit<ProjectPropertiesApiRegistration>(api);
            RegisterAndInit<DesignTimeTelemetryRegistration>(api);
            RegisterAndInit<ProjectSettingsApiRegistration>(api);
            RegisterAndInit<DesignTimeGetProjectSettingsApiRegistration>(api);
        }

        private static void RegisterAndInit<T>(IWorkflowDesignApi api) where T : ApiRegistrationBase, new()
        {
            var apiRegistration = new T();
            apiRegistration.Initialize(api);
            // Dictionary.Add throws on a duplicate key, so a second RegisterAllApis call fails at
            // the first type, after that type's new instance has already run Initialize.
            _registations.Add(typeof(T), apiRegistration);
        }
    }
}
