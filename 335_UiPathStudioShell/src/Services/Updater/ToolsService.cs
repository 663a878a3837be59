using System;
using System.IO;
using UiPath.Studio.Contracts;
using UiPath.Studio.Shared.Interfaces;

namespace UiPath.Studio.Shell.Services
{
    /// <summary>
    /// Registers and removes the Excel add-in through the Office extensions tool shipped beside the
    /// studio (its add-in files are in the studio's folder).
    /// </summary>
    public sealed class ToolsService : IToolsService
    {
        private readonly IAppLauncherService _appLauncherService;
        private const string OfficeExtensionsExecutable = "UiPath.Integration.OfficeExtensions.exe";

        public ToolsService(IAppLauncherService appLauncherService)
        {
            _appLauncherService = appLauncherService;
        }

        public void RemoveExcelAddIn() => Run("-Remove true");

        public void RepairExcelAddIn() => Run("-RepairOnly true");

        private void Run(string option)
        {
            var studioFolder = AppDomain.CurrentDomain.BaseDirectory;
            var tool = Path.Combine(studioFolder, OfficeExtensionsExecutable);
            _appLauncherService.LaunchApplication(tool, studioFolder, $"-ExcelAddin -StudioPath \"{studioFolder}\" {option}");
        }
    }
}
