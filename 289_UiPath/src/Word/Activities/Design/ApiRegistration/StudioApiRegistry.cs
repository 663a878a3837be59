/*
 * Keeps one instance of each ApiRegistrationBase subclass in a static dictionary keyed by type.
 * RegisterAllApis creates and initializes each known registration against the Studio API. GetApi
 * later returns the stored instance for the requested type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UiPath.Studio.Activities.Api;

namespace UiPath.Word.Activities.Design.ApiRegistration
{
    [ExcludeFromCodeCoverage]
    internal static class StudioApiRegistry
    {
        #region Properties

        private static readonly Dictionary<Type, ApiRegistrationBase> Registrations = new ();
    #endregion

        #region Static Methods

        public static T GetApi<T>()
            where T : ApiRegistrationBase
        {
            if (!Registrations.ContainsKey(typeof(T)))
            {
                // A type is unknown here if RegisterAllApis has not run yet or returned early on a
                // null api.
                throw new NotSupportedException($"Unknown API registration: {typeof(T)}");
            }

            return (T)Registrations[typeof(T)];
        }

        public static void RegisterAllApis(IWorkflowDesignApi api)
        {
            if (api is null)
            {
                return;
            }

            RegisterAndInit<AnalyzerConfigurationApiRegistration>(api);
            RegisterAndInit<DesignersForPortableApiRegistration>(api);
        }

        private static void RegisterAndInit<T>(IWorkflowDesignApi api)
            where T : ApiRegistrationBase, new()
        {
            var instance = new T();
            instance.Initialize(api);

            // The instance is stored only after Initialize returns, so an exception from
            // Initialize leaves the type unregistered. Calling RegisterAllApis a second time makes
            // Dictionary.Add throw on the existing key.
            Registrations.Add(typeof(T), instance);
        }

        #endregion
    }
}
