using System;
using System.IO;
using UiPath.Excel.Activities.Design.Client;
using UiPath.Studio.Activities.Api;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    /// <summary>
    /// Installs the Excel add-in with the office tools that come with the studio (in the studio's folder); no
    /// install delegate when the tools aren't there.
    /// </summary>
    internal class ExcelAddInInstallerApiRegistration : ApiRegistrationBase, IExcelAddInInstallerService, Services.IExcelAddInInstallerService
    {
        private readonly OfficeExtensionsService _officeExtensionsService = new OfficeExtensionsService();
        private string _officeExtensionsDir;

        public override bool CanPerformRegistration(IWorkflowDesignApi api)
        {
            return true;
        }

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            _officeExtensionsDir = AppDomain.CurrentDomain.BaseDirectory;
        }

        public Action GetInstallDelegate()
        {
            var dir = _officeExtensionsDir;
            if (dir == null || !File.Exists(Path.Combine(dir, _officeExtensionsService.OfficeExtensionsExecutable)))
            {
                return null;
            }

            return () => _officeExtensionsService.RegisterExcelAddIn(dir, dir);
        }
    }
}
