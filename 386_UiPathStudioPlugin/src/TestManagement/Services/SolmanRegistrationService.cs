/*
 * Registers the Solman COM component by running a command-line tool found next to the executing
 * assembly. The tool runs elevated after a dialog collects the connection IP. The result is true
 * only when the tool exits with Succes. A missing tool, a dialog not confirmed, a non-success exit
 * code or any exception gives false, and the missing tool and error exit codes are also shown in a
 * message box.
 */
using System;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.TestManagement.Dialogs;
using UiPath.Studio.Plugin.TestManagement.Utils.SAPSolutionManagerCommandLine;
using UiPath.Studio.Plugin.TestManagement.ViewModels;
using UiPath.Studio.Plugin.TestManagement.LocalizationResources;
using ExceptionMethods = UiPath.Shared.ExceptionMethods;

namespace UiPath.Studio.Plugin.TestManagement.Services
{
    internal class SolmanRegistrationService : ISolmanRegistrationService
    {
        private const string _solmanComponentRegistrationTool = "UiPath.SAP.SolutionManager.CommandLine.exe";
        private readonly IDispatcherService _dispatcherService;
        private readonly IWindowFactory _windowsFactory;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IFileSystem _fileSystem;
        private readonly IProcessService _processService;
        private readonly SAPConfigurationViewModel.Factory _SAPConfigurationFactory;

        public SolmanRegistrationService(IDispatcherService dispatcherService, IWindowFactory windowsFactory, IMessageBoxService messageBoxService, IFileSystem fileSystem, IProcessService processService, SAPConfigurationViewModel.Factory SAPConfigurationFactory)
        {
            _dispatcherService = dispatcherService;
            _windowsFactory = windowsFactory;
            _messageBoxService = messageBoxService;
            _fileSystem = fileSystem;
            _processService = processService;
            _SAPConfigurationFactory = SAPConfigurationFactory;
        }

        public async Task<bool> RegisterCOMComponent()
        {
            try
            {
                var succes = false;
                // Created before the checks; it is the dialog's context, and ConnectionIP is read
                // from it after the dialog closes.
                var context = _SAPConfigurationFactory();
                // For an assembly loaded from D:\p\plugin.dll, the tool is expected at D:\p plus
                // the tool file name.
                var registerToolFilePath = _fileSystem.Path.Combine(_fileSystem.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), _solmanComponentRegistrationTool);
                if (!_fileSystem.File.Exists(registerToolFilePath))
                {
                    _messageBoxService.ShowError(string.Format(strings.SAPCommandLine_Missing_Error, registerToolFilePath));
                    return false;
                }
                // The dialog is shown through the dispatcher; only a true result counts as
                // confirmation, so false or null cancels.
                await _dispatcherService.InvokeAsync(() =>
                {
                    succes = _windowsFactory.ShowDialog<SAPConfigurationWindow>(context) == true;
                });
                if (succes)
                {
                    // The runas verb with shell execution requests elevation; a failure to start,
                    // such as a refused prompt, falls into the catch below.
                    var info = new ProcessStartInfo()
                    {
                        FileName = registerToolFilePath,
                        Arguments = $" -r -i \"{ToSafeArgument(context.ConnectionIP)}\"",
                        Verb = "runas",
                        UseShellExecute = true
                    };

                    var process = _processService.Start(info);
                    // Blocks the calling thread until the tool exits; there is no timeout.
                    process.WaitForExit();
                    // Any exit code other than Succes is shown as a localized message and reported
                    // as failure.
                    var exitCode = ExitCodeHelper.FromInt(process.ExitCode);
                    if (exitCode != ExitCode.Succes)
                    {
                        _messageBoxService.ShowError(exitCode.ToLocalizedString());
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ExceptionMethods.Trace(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes double quotes and trailing backslashes so the value cannot end the quoted
        /// argument early; a"b\\ becomes ab, and null becomes empty.
        /// </summary>
        private static string ToSafeArgument(string value)
        {
            return (value ?? string.Empty).Replace("\"", string.Empty).TrimEnd('\\');
        }
    }
}
