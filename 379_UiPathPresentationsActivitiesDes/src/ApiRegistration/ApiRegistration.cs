/*
 * Registers Studio workflow-design APIs and hands the resulting objects out by type.
 * RegisterAllApis builds each registration, runs its Initialize, and stores it in a static
 * dictionary keyed by its concrete type, and GetApi looks it up by that type later. Initialize
 * asks CanPerformRegistration whether the Studio host offers the needed features before it calls
 * PerformRegistration. One registration adds the PowerPoint tracking rule to the workflow analyzer
 * configuration. The other records whether the current project targets the Portable framework.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

using UiPath.Presentations.Activities.Design.Rules;
using UiPath.Studio.Activities.Api;

namespace UiPath.Presentations.Activities.Design.ApiRegistration
{
    [ExcludeFromCodeCoverage]
    internal static class StudioApiRegistry
    {
        /// <summary>
        /// Shared by all callers and filled only by RegisterAndInit, keyed by each registration's
        /// concrete type.
        /// </summary>
        private static readonly Dictionary<Type, ApiRegistrationBase> _registations = new Dictionary<Type, ApiRegistrationBase>();

        /// <summary>
        /// Throws NotSupportedException when the type was never registered, for example when
        /// RegisterAllApis received a null api.
        /// </summary>
        public static T GetApi<T>() where T : ApiRegistrationBase
        {
            if (!_registations.ContainsKey(typeof(T)))
            {
                throw new NotSupportedException($"Unknown API registration: {typeof(T)}");
            }

            return (T)_registations.Get(typeof(T));
        }

        public static void RegisterAllApis(IWorkflowDesignApi api)
        {
            if (api == null) return;

            RegisterAndInit<AnalyzerConfigurationApiRegistration>(api);
            RegisterAndInit<DesignersForPortableApiRegistration>(api);
        }

        /// <summary>
        /// The registration is stored even when its feature check fails. Dictionary.Add throws if
        /// the same type is added again, so RegisterAllApis can run only once.
        /// </summary>
        private static void RegisterAndInit<T>(IWorkflowDesignApi api) where T : ApiRegistrationBase, new()
        {
            var registration = new T();
            registration.Initialize(api);

            _registations.Add(typeof(T), registration);
        }
    }

    [ExcludeFromCodeCoverage]
    internal class AnalyzerConfigurationApiRegistration : ApiRegistrationBase
    {
        public override bool CanPerformRegistration(IWorkflowDesignApi api)
        {
            if (api == null) return false;

            return api.HasFeature("WorkflowAnalyzerV17");
        }

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            if (api == null) return;
            // The feature check is repeated here, so the metadata is added only when the analyzer
            // feature exists.
            if (!api.HasFeature("WorkflowAnalyzerV17")) return;

            api.WorkflowAnalyzerConfigService.AddMetadata(PowerPointTrackingRule.Get());
        }
    }

    internal abstract class ApiRegistrationBase
    {
        public abstract bool CanPerformRegistration(IWorkflowDesignApi api);

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected abstract void PerformRegistration(IWorkflowDesignApi api);

        /// <summary>
        /// Only a false result from CanPerformRegistration stops the call to PerformRegistration;
        /// an exception thrown by the check is written to the trace log.
        /// </summary>
        public void Initialize(IWorkflowDesignApi api)
        {
            try
            {
                if (!CanPerformRegistration(api)) return;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
            
            PerformRegistration(api);
        }
    }

    internal class DesignersForPortableApiRegistration : ApiRegistrationBase
    {
        private const string PortableTargetFramework = "Portable";

        public bool ShowDesignersForPortable { get; private set; }

        public override bool CanPerformRegistration(IWorkflowDesignApi api)
        {
            return api != null && api.HasFeature("ProjectPropertiesV2") && api.HasFeature("StudioDesignSettingsV2");
        }

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            var currentProjectTargetFramework = api.ProjectPropertiesService.GetTargetFramework();

            // True only for an exact, case-sensitive match with "Portable"; it stays false when
            // the registration was skipped.
            ShowDesignersForPortable = currentProjectTargetFramework == PortableTargetFramework;
        }
    }
}
