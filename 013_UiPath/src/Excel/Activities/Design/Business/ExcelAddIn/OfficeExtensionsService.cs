/*
 * Runs the Office extensions tool from a given directory, either to repair Office interop or to
 * register the Excel add-in, passing the current UI culture name as the language. Registration
 * first asks the user to confirm in a message box. The tool is started without a window and with
 * redirected streams. Its standard output is read to the end and parsed as a
 * GenericExtensionResponse, whose messages are traced and, unless suppressed, shown as message
 * boxes.
 */
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Excel.Activities.Design.Services;
using UiPath.Excel.Activities.Design.Business.ExcelAddIn;
using System;

namespace UiPath.Excel.Activities.Design.Business.ExcelAddIn
{
    internal class OfficeExtensionsService : IOfficeExtensionsService
    {
        public string OfficeAddinRepairArgsFormat => "-RepairOfficeInterop -Language {0}";
        /// <summary>
        /// The placeholders are {0} add-in directory, {1} repair-only flag, {2} remove flag and {3}
        /// language. RegisterExcelAddIn passes false for both flags, so they format as "False".
        /// </summary>
        public string OfficeAddinSetupArgsFormat => "-ExcelAddin -StudioPath \"{0}\" -RepairOnly {1} -Remove {2} -Language {3}";
        public string OfficeExtensionsExecutable => "UiPath.MicrosoftOffice.Tools.exe";

        /// <summary>
        /// Repair runs with result dialogs suppressed, so the tool's messages are only traced.
        /// </summary>
        public async Task<bool> RunOfficeRepair(string officeExtensionsDir)
        {
            string language = System.Globalization.CultureInfo.CurrentUICulture.Name;
            string args = string.Format(OfficeAddinRepairArgsFormat, language);
            return await LaunchExecutableAsync(OfficeExtensionsExecutable, officeExtensionsDir, args, false);
        }

        /// <summary>
        /// Returns false without running anything when the user picks anything other than OK.
        /// </summary>
        public async Task<bool> RegisterExcelAddIn(string officeExtensionsDir, string addInDir)
        {
            MessageBoxResult result = MessageBox.Show(
                "This will close all open Excel workbooks. Save and close all your work before continuing.",
                "OfficeExtensions", MessageBoxButton.OKCancel);

            if (result != MessageBoxResult.OK)
            {
                return false;
            }

            string language = System.Globalization.CultureInfo.CurrentUICulture.Name;
            string args = string.Format(OfficeAddinSetupArgsFormat, addInDir, false, false, language);

            return await LaunchExecutableAsync(OfficeExtensionsExecutable, officeExtensionsDir, args);
        }

        /// <summary>
        /// Launches procces of office installer in background.  Waits for response.
        /// It includes logic related awaiting response from process and showing notification which we receive in return.
        /// </summary>
        /// <param name="showResultDialog">Determines if we want dialog to be shown to the user [end result messages received from the tool]</param>
        private async Task<bool> LaunchExecutableAsync(string appName, string appPath, string arguments = null, bool showResultDialog = true)
        {
            // True means only that the process was started and its output was read; the tool's own
            // result is not inspected. A blank name or path returns false before anything starts.
            if (string.IsNullOrWhiteSpace(appName) || string.IsNullOrWhiteSpace(appPath))
            {
                return false;
            }

            var path = Path.Combine(appPath, appName);
            var startInfo = new ProcessStartInfo
            {
                Arguments = arguments,
                FileName = path,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            var process = new Process
            {
                StartInfo = startInfo
            };

            // The Process object is disposed once its output has been read.
            using (var application = process)
            {
                await RunProcessAndReadResponseAsync(application, showResultDialog);
            }

            return true;
        }

        private async Task RunProcessAndReadResponseAsync(Process process, bool showDialog = true)
        {
            process.Start();
            process.StandardInput.Close(); //Not using the stdin so we close it in case the application waits for it.

            // Completes when the tool closes standard output; empty output skips parsing and shows
            // nothing.
            var result = await process.StandardOutput.ReadToEndAsync();

            if (!string.IsNullOrEmpty(result))
            {
                GenericExtensionResponse extensionResponse = GetExtensionResponse(result);
                foreach (var message in extensionResponse.Messages)
                {
                    Trace.TraceInformation("OfficeExtensionsService - Message: " + message.Id + " - " + message.Text);
                    if (showDialog)
                    {
                        ShowDialog(message);
                    }
                }
            }
        }

        /// <summary>
        /// Show dialog
        /// </summary>
        /// <param name="message">Generic message([Id], [Text], [Icon], [Buttons], [TranslationTag])</param>
        private static void ShowDialog(GenericExtensionMessage message)
        {
            // An empty or unparsable icon name leaves the enum default None, which is replaced
            // with Information. An unparsable button name leaves the default, OK.
            _ = Enum.TryParse(message.Icon, out MessageBoxImage icon);

            if (icon == MessageBoxImage.None)
            {
                icon = MessageBoxImage.Information;
            }

            _ = Enum.TryParse(message.Buttons, out MessageBoxButton button);

            MessageBox.Show(message.Text, "OfficeExtensions", button, icon);
        }

        private static GenericExtensionResponse GetExtensionResponse(string receivedData)
        {
            return new JsonWrapper().Deserialize<GenericExtensionResponse>(receivedData);
        }
    }
}
