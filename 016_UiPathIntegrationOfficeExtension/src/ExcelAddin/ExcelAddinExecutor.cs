/*
 * Installs, repairs or removes the Excel add-in based on a parameter dictionary, and reports the
 * outcome as an ExecutionResponse with text and a tag. Execute first parses StudioPath, RepairOnly
 * and Remove. It then either removes the add-in, or checks the VSTO runtime, registers the add-in,
 * imports its signing certificate and, unless only repairing, restarts Excel to check the
 * connection. All work goes through the five injected services, and the class keeps no state
 * between calls. ExcelAddinSetupException failures keep their tag; any other exception is traced
 * and returned as an untagged error.
 */
using System;
using System.Collections.Generic;
using UiPath.Integration.OfficeExtensions.Utils;

namespace UiPath.Integration.OfficeExtensions.ExcelAddin
{
    internal class ExcelAddinExecutor : IExcelAddinExecutor, IExecutor
    {
        readonly IExcelAppService _excelAppService;
        readonly IVstoService _vstoService;
        readonly ILogWriter _logWriter;
        readonly ICertificateHelper _certificateHelper;
        readonly IExcelAddinChecker _excelAddinChecker;

        public ExcelAddinExecutor(IExcelAppService excelAppService, IVstoService vstoService,
            ILogWriter logWriter, ICertificateHelper certificateHelper, IExcelAddinChecker excelAddinChecker)
        {
            _excelAppService = excelAppService;
            _vstoService = vstoService;
            _logWriter = logWriter;
            _certificateHelper = certificateHelper;
            _excelAddinChecker = excelAddinChecker;
        }

        public ExecutionResponse Execute( Dictionary<string, string> executionParams )
        {
            // Parsing runs before the try, so a flag value that Convert.ToBoolean rejects, such as
            // "yes", throws out of Execute instead of becoming an error response.
            ExcelAddinSetupArguments args = GetSetupArguments( executionParams );

            try
            {
                _logWriter.Trace("---------------start---------------");
                // The "hh:mm:ss tt" format gives 12-hour time with an AM/PM marker, e.g. 03:05:09
                // PM.
                _logWriter.Trace("Running exec at " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToString("hh:mm:ss tt") + " on " + Environment.MachineName);
                _logWriter.Trace("Trying to install the UiPath ExcelAddIn");
                if ( string.IsNullOrEmpty( args.StudioPath ) )
                {
                    return new ExecutionResponseBuilder().AsError().WithText("Studio installation path is null or empty").WithTag("ExcelAddIn_StudioPathException").Build();
                }

                // Remove takes precedence over RepairOnly and skips the runtime check, certificate
                // import and Excel restart.
                if (args.Remove)
                {
                    _excelAppService.RemoveExcelAddIn(args.StudioPath);
                    return new ExecutionResponseBuilder().AsInfo().WithText("UiPath Excel AddIn successfully removed").WithTag("ExcelAddIn_SuccesfullyRemoved").Build();
                }

                // A repair-only run may proceed without a detected VSTO runtime; install and full
                // repair require it.
                if ( !_vstoService.CheckVstoRuntime() && !args.RepairOnly )
                {
                    return new ExecutionResponseBuilder().AsError()
                        .WithText( "Visual Studio 2010 Tools for Office Runtime is required for the UiPath Excel AddIn to work." ).WithTag( "ExcelAddIn_RuntimeMissingException" ).Build();
                }

                // Registration runs before the certificate import, and its result is kept until
                // the end to choose between the install and repair messages.
                AddInRegisterBehavior registerBehavior = _excelAppService.RegisterExcelAddIn( args.StudioPath, args.RepairOnly );
                
                try
                {
                    // A failure here is traced and turned into a tagged error; the registration
                    // from the previous step is not undone.
                    _certificateHelper.ImportSigningCertificate( args.StudioPath, "UiPath.Integration.ExcelAddIn.dll" );
                }
                catch ( Exception e )
                {
                    _logWriter.Trace( "OfficeAddInSetup Error: " + e.Message );
                    return new ExecutionResponseBuilder().AsError()
                        .WithText( "Installation failed. Could not import UiPath certificate into your Trusted Publisher store. Please check your security policy." )
                        .WithTag( "ExcelAddIn_TrustedCertificateInstallException" ).Build();
                }

                // A repair-only run stops here without starting Excel, and reports repair whatever
                // registerBehavior was.
                if ( args.RepairOnly )
                {
                    return new ExecutionResponseBuilder().WithText( "Repair successful! Please restart the Microsoft Excel application." ).AsInfo()
                        .WithTag( "ExcelAddIn_SuccessfullyRepaired" ).Build();
                }

                try
                {
                    // Excel processes are ended before the connection check, and again in the
                    // finally block even when the check throws.
                    _excelAppService.KillExcelProcesses();
                    _excelAddinChecker.StartExcelAndCheckAddInConnection();
                }
                finally
                {
                    _excelAppService.KillExcelProcesses();
                }

                // Only the Install result gives the install message; any other value falls through
                // to the repair message.
                if (registerBehavior == AddInRegisterBehavior.Install)
                {
                    return new ExecutionResponseBuilder().WithText("Installation successful! Please restart the Microsoft Excel application.").AsInfo()
                        .WithTag("ExcelAddIn_SuccessfullyInstalled").Build();
                }

                return new ExecutionResponseBuilder().WithText( "Repair successful! Please restart the Microsoft Excel application." ).AsInfo()
                    .WithTag( "ExcelAddIn_SuccessfullyRepaired" ).Build();
            }
            catch (ExcelAddinSetupException ex)
            {
                // Setup exceptions supply their own user text and Tag, and are not traced.
                return new ExecutionResponseBuilder().AsError().WithText(ex.Message).WithTag(ex.Tag).Build();
            }
            catch ( Exception e )
            {
                // Other exceptions are traced and reported with their message but no tag.
                _logWriter.Trace( "OfficeAddInSetup Error: " + e.Message );
                return new ExecutionResponseBuilder().AsError().WithText( e.Message ).Build();
            }
        }

        /// <summary>
        /// Missing keys give a null path and false flags, and flags are parsed case-insensitively.
        /// Example: {"RepairOnly":"True"} yields RepairOnly true, Remove false and a null
        /// StudioPath, which Execute then rejects.
        /// </summary>
        static ExcelAddinSetupArguments GetSetupArguments( Dictionary<string, string> executionParams )
        {
            return new ExcelAddinSetupArguments
            {
                StudioPath = executionParams.ContainsKey( "StudioPath" ) ? executionParams["StudioPath"] : null,
                RepairOnly = executionParams.ContainsKey( "RepairOnly" ) && Convert.ToBoolean( executionParams["RepairOnly"] ),
                Remove = executionParams.ContainsKey( "Remove" ) && Convert.ToBoolean( executionParams["Remove"] )
            };
        }
    }
}
