/*
 * Finds the Studio executable path, first from an environment variable and then from an app.config
 * setting, with an optional version appended to each name.
 */
#region

using System;
using System.Configuration;
using UiPath.AutomationGateway.Helper.Exceptions;

#endregion

namespace UiPath.AutomationGateway.Helper.Utils
{
    public static class StudioExeHelper
    {
        public static string GetDefinedStudioExePath()
        {
            return GetDefinedStudioExePath(string.Empty, true);
        }

        public static string GetDefinedStudioExePath(string studioVersion, bool throwIfNotFound = false)
        {
            // For version 'v2' this reads UIPATH_STUDIO_EXEv2, and then the setting
            // StudioExecutablePathv2.
            var envVariableName = $"UIPATH_STUDIO_EXE{studioVersion}";
            var studioExePath = Environment.GetEnvironmentVariable(envVariableName);

            const string appSettingName = "StudioExecutablePath";
            var versionedAppSettingName = appSettingName + studioVersion;
            if (string.IsNullOrEmpty(studioExePath))
            {
                studioExePath = ConfigurationManager.AppSettings[versionedAppSettingName];
            }

            // The parameterless overload throws here; with throwIfNotFound false, the null or
            // empty value is returned to the caller.
            if (string.IsNullOrEmpty(studioExePath) && throwIfNotFound)
            {
                throw new AutomationGatewayException($"No {envVariableName} environment variable found and no {versionedAppSettingName} entry found in app.config. Cannot start Studio.");
            }

            return studioExePath;
        }
    }
}
