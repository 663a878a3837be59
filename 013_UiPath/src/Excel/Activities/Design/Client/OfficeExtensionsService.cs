/*
 * Runs an external office tools executable to repair Office interop or to register the Excel
 * add-in, and relays the messages it prints. Both public methods format an argument string that
 * includes the current UI culture name and go through LaunchExecutableAsync. That method starts
 * the tool hidden with redirected input and output, closes its input, reads all of its output and
 * deserializes it as JSON into GenericExtensionResponse. Each message is traced and, unless
 * dialogs are turned off, shown in a message box.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Globalization;
using System.Windows;
using System.Text;
using System.Collections.Generic;
using UiPath.Excel.Activities.Design.Services;

namespace UiPath.Excel.Activities.Design.Client
{
    /// <summary>
    /// Maps the tool's JSON reply, shaped as {"messages":[...],"retry":bool}.
    /// </summary>
    [DataContract]
    class GenericExtensionResponse
    {
        /// <summary>
        /// List of messages received as result of the operation
        /// DataMember Name used to specify the expected JSON name
        /// </summary>
        [DataMember(Name = "messages")]
        public IList<GenericExtensionMessage> Messages { get; set; }

        [DataMember(Name = "retry")]
        public bool Retry { get; set; }
    }

    [DataContract]
    struct GenericExtensionMessage
    {        
        /// <summary>
        /// List of buttons displayed on the message dialog
        /// Possible values:
        ///   - OK
        ///   - OKCancel
        ///   - YesNo
        ///   - YesNoCancel
        /// </summary>
        [DataMember(Name = "buttons")]
        public string Buttons { get; set; }

        /// <summary>
        /// Message id
        /// Possible values:
        ///   - Succeeded
        ///   - Failed
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Message text
        /// </summary>
        [DataMember(Name = "text")]
        public string Text { get; set; }

        /// <summary>
        /// Icon displayed next to the message in the dialog
        /// Possible values:
        ///   - Asterisk
        ///   - Error
        ///   - Exclamation
        ///   - Hand
        ///   - Information
        ///   - None
        ///   - Question
        ///   - Stop
        ///   - Warning
        /// </summary>
        [DataMember(Name = "icon")]
        public string Icon { get; set; }

        [DataMember(Name = "translationtag")]
        public string TranslationTag { get; set; }
    }

    class OfficeExtensionsService : IOfficeExtensionsService
    {
        /// <summary>
        /// {0} receives the UI culture name, for example en-US.
        /// </summary>
        public string OfficeAddinRepairArgsFormat => "-RepairOfficeInterop -Language {0}";

        /// <summary>
        /// {0} is the add-in folder, set inside quotes, {1} and {2} the RepairOnly and Remove
        /// flags, and {3} the UI culture name.
        /// </summary>
        public string OfficeAddinSetupArgsFormat => "-ExcelAddin -StudioPath \"{0}\" -RepairOnly {1} -Remove {2} -Language {3}";

        public string OfficeExtensionsExecutable => "UiPath.MicrosoftOffice.Tools.exe";

        public async Task<bool> RunOfficeRepair(string officeExtensionsDir)
        {
            var locale = CultureInfo.CurrentUICulture.Name;
            var args = string.Format(OfficeAddinRepairArgsFormat, locale);

            // Dialogs are turned off for the repair, so its messages are only traced.
            return await LaunchExecutableAsync(OfficeExtensionsExecutable, officeExtensionsDir, args, false);
        }

        public async Task<bool> RegisterExcelAddIn(string officeExtensionsDir, string addInDir)
        {     
            // Only OK continues; Cancel returns false without starting the tool.
            if (MessageBox.Show("This will close all open Excel workbooks. Save and close all your work before continuing.", "OfficeExtensions", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                var locale = CultureInfo.CurrentUICulture.Name;
                // Quotes are stripped because the path is placed between quotes in the argument
                // format, and a quote inside it would split the argument.
                var safeAddInDir = addInDir?.Replace("\"", string.Empty);
                // The two false values are formatted as "False" by bool.ToString.
                var args = string.Format(OfficeAddinSetupArgsFormat, safeAddInDir, false, false, locale);

                return await LaunchExecutableAsync(OfficeExtensionsExecutable, officeExtensionsDir, args);
            }
            return false;
        }

        private async Task<bool> LaunchExecutableAsync(
            string appName, 
            string appPath, 
            string arguments = null, 
            bool showResultDialog = true)
        {
            // A blank executable name or folder returns false without starting anything.
            if (string.IsNullOrWhiteSpace(appName) || string.IsNullOrWhiteSpace(appPath))
            {
                return false;
            }

            string executablePath = Path.Combine(appPath, appName);

            // Redirecting standard input and output requires UseShellExecute to be false.
            System.Diagnostics.ProcessStartInfo startInfo = new()
            {
                Arguments = arguments,
                FileName = executablePath,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
                UseShellExecute = false,
                CreateNoWindow = true,
            };

            using (System.Diagnostics.Process application = new()
            {
                StartInfo = startInfo,
            })
            {
                await RunProcessAndReadResponseAsync(application, showResultDialog);
            }

            // True once the output has been read, whatever the tool reported in its messages.
            return true;
        }

        private async Task RunProcessAndReadResponseAsync(System.Diagnostics.Process process, bool showDialog = true)
        {
            process.Start();
            // Closing input lets the tool see end of input; ReadToEndAsync then completes when the
            // tool closes its output.
            process.StandardInput.Close();
            var output = await process.StandardOutput.ReadToEndAsync();
            // Empty output means nothing is parsed, traced or shown.
            if (!string.IsNullOrEmpty(output))
            {
                var extensionResponse = GetExtensionResponse(output);
                foreach (var m in extensionResponse.Messages)
                {
                    System.Diagnostics.Trace.TraceInformation($"{nameof(OfficeExtensionsService)} - Message: {m.Id} - {m.Text}");
                    if (showDialog)
                    {
                        ShowDialog(m);
                    }
                }
            }
        }

        private static void ShowDialog(GenericExtensionMessage message)
        {
            // An icon name that fails to parse leaves the default None, so both that and an
            // explicit "None" are shown as Information.
            _ = Enum.TryParse(message.Icon, out MessageBoxImage icon);

            if (icon == MessageBoxImage.None)
            {
                icon = MessageBoxImage.Information;
            }

            // A button name that fails to parse leaves the enum default, which is OK.
            _ = Enum.TryParse(message.Buttons, out MessageBoxButton buttons);
            _ = MessageBox.Show(message.Text, "OfficeExtensions", buttons, icon);
        }

        private static GenericExtensionResponse GetExtensionResponse(string receivedData)
        {
            return new JsonWrapper().Deserialize<GenericExtensionResponse>(receivedData);
        }
    }
}
