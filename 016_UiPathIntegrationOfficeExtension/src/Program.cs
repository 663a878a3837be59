/*
 * Console entry point: parses the arguments, builds both executors with their dependencies, lets
 * the coordinator pick one, and prints the outcome as a single JSON line on standard output.
 * Exceptions thrown during parsing, construction or execution are caught and turned into one
 * message with the Error icon, so those failures still print a response. Both executors are
 * created before routing, so both log writers are constructed on every run, whichever mode is
 * chosen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using UiPath.Integration.OfficeExtensions.ExcelAddin;
using UiPath.Integration.OfficeExtensions.OfficeRepair;
using UiPath.Integration.OfficeExtensions.Utils;
using UiPath.Integration.OfficeExtensions.Utils.CertificateStore;

namespace UiPath.Integration.OfficeExtensions
{
    [ExcludeFromCodeCoverage]
    public class Program
    {
        /// <summary>
        /// The WPF controls handled in this assembly require the calling thread to be a
        /// single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            ToolResponse toolResponse;
            try
            {
                var commandLineParser = new CommandLineParser();
                var executionParams = commandLineParser.Parse(args);

                var executionCoordinator = new ExecutionCoordinator(GetExcelAddinExecutor(),
                    GetOfficeRepairExecutor());
                var response = executionCoordinator.Execute(executionParams);

                toolResponse = BuildToolResponse(response.Text, response.Icon, response.Tag);
            }
            catch (Exception e)
            {
                // Only the exception message is kept, and no tag is passed, so the JSON carries a
                // null translation tag.
                toolResponse = BuildToolResponse(e.Message, "Error");
            }
            WriteSerializedResponseToConsole(toolResponse);
        }

        private static ExcelAddinExecutor GetExcelAddinExecutor()
        {
            var logWriter = GetLogWriter("_ExcelAddIn_Install.log");
            // CertificateHelper imports signer certificates into the current user's
            // TrustedPublisher store through this wrapper.
            var certificateStore = new X509StoreWrap("TrustedPublisher", StoreLocation.CurrentUser);

            var excelApplicationFactory = new ExcelApplicationFactory();
            var certificateHelper = new CertificateHelper(logWriter, certificateStore);
            var excelAddinChecker = new ExcelAddinChecker(logWriter, excelApplicationFactory, new RegistryWrap());
            var excelAppService = new ExcelAppService(logWriter, new RegistryWrap());
            var vstoService = new VstoService(logWriter, new RegistryWrap());

            return new ExcelAddinExecutor(excelAppService, vstoService, logWriter, certificateHelper,
                excelAddinChecker);
        }
        
        private static OfficeRepairExecutor GetOfficeRepairExecutor()
        {
            var logWriter = GetLogWriter("_OfficeExtensions.log");

            var officeAppLookup = new OfficeAppLookup(new RegistryWrap(), logWriter);
            var officeRepairWindowFactory = new OfficeRepairWindowFactory();
            
            return new OfficeRepairExecutor(officeAppLookup, officeRepairWindowFactory, logWriter);
        }

        private static ILogWriter GetLogWriter(string logName)
        {
            // The folder is LOCALAPPDATA followed by \UiPath\Logs\, and LogWriter prefixes the
            // name with the current date, giving for example <yyyy-MM-dd>_OfficeExtensions.log.
            return new LogWriter(Environment.GetEnvironmentVariable("LOCALAPPDATA") + @"\UiPath\Logs\", logName);
        }

        private static ToolResponse BuildToolResponse(string text, string icon, string translationTag = null)
        {
            // Each response carries exactly one message, with Id "1" and an OK button. Retry keeps
            // its default value of false.
            return new ToolResponse
            {
                Messages = new List<ToolMessage>
                {
                    new ToolMessage
                    {
                        Buttons = "OK",
                        Id = "1",
                        Text = text,
                        Icon = icon,
                        TranslationTag = translationTag
                    }
                }
            };
        }

        private static void WriteSerializedResponseToConsole(ToolResponse response)
        {
            Console.WriteLine(new JsonSerializer().Serialize(response));
        }
    }
}
