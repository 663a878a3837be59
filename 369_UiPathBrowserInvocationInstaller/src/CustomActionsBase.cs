/*
 * Base for installer actions whose one shared helper is Safe. Safe runs a delegate and turns any
 * exception into a trace warning, so one failing step does not end the install.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;

namespace UiPath.BrowserInvocation.Installer
{
    public abstract class CustomActionsBase : ICustomActions
    {
        public abstract void OnInstall(string installationPath, bool isCommunityInstallation);

        public abstract void OnUninstall(string installationPath, bool isCommunityInstallation);

        public abstract void OnUpdate(string installationPath, bool isCommunityInstallation);

        /// <summary>
        /// Caller attributes build the log prefix. For example, a call from
        /// RegistryService.OnInstall logs "RegistryService OnInstall: Method: &lt;delegate
        /// method&gt; is invalid : " followed by the exception text.
        /// </summary>
        public void Safe(Action action, [CallerMemberName] string methodName = "", [CallerFilePath] string filePath = "")
        {
            try
            {
                action();
            }
            catch (Exception ex)
            { 
                Trace.TraceWarning(string.Format(CultureInfo.InvariantCulture, "{0} {1}: Method: {2} is invalid", Path.GetFileNameWithoutExtension(filePath), methodName, action.Method.Name) + " : " + ex.ToString());
            }
        }
    }
}
