/*
 * Exposes Studio's extension installer as an optional Excel add-in install action. Initialize
 * stores the installer in a static field shared by all instances; GetInstallDelegate then looks up
 * a public instance method named InstallExcelAddIn by reflection and returns a parameterless
 * action that calls it, or null when the service or the method is absent.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using UiPath.Studio.Activities.Api;

namespace UiPath.Excel.Activities.Design.Services
{
    public class ExcelAddInInstallerService : IExcelAddInInstallerService
    {

        private static IExtensionsInstallerService _studioExtensionsInstallerService;
        
        public static void Initialize(object api)
        {
            try
            {
                // A failed cast is traced rather than thrown, leaving the field unchanged.
                _studioExtensionsInstallerService = ((IWorkflowDesignApi)api).ExtensionsInstallerService;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
        }

        public Action GetInstallDelegate()
        {
            if (_studioExtensionsInstallerService == null)
            {
                return null;
            }

            var installExcelAddInMethod = _studioExtensionsInstallerService.GetType().GetMethod("InstallExcelAddIn", BindingFlags.Public | BindingFlags.Instance);
            if (installExcelAddInMethod == null)
            {
                return null;
            }

            return () => installExcelAddInMethod.Invoke(_studioExtensionsInstallerService, new object[] { });
        }

    }
}
