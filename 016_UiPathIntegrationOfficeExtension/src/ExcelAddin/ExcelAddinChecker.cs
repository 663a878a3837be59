/*
 * Checks that Excel can be started through COM and that the add-in is loaded and connected inside
 * it. StartExcelAndCheckAddInConnection gets an Excel.Application from the injected factory and
 * logs its version. It then rejects installs located under the WindowsApps folder. Next it hides
 * Excel and scans the COM add-in collection for an entry whose description matches the add-in's
 * friendly name. Every outcome of that scan quits Excel through TryQuitExcel before returning or
 * throwing. Setup problems a user can act on surface as ExcelAddinSetupException with a Tag, while
 * COM errors during the scan only produce false.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using UiPath.Integration.OfficeExtensions.Utils;
using Excel = Microsoft.Office.Interop.Excel;

namespace UiPath.Integration.OfficeExtensions.ExcelAddin
{
    class ExcelAddinChecker : IExcelAddinChecker
    {
        private readonly ILogWriter _logWriter;
        private readonly IExcelApplicationFactory _excelFactory;
        private readonly IRegistry _registry;

        public ExcelAddinChecker(ILogWriter logWriter, IExcelApplicationFactory excelFactory, IRegistry registry)
        {
            _logWriter = logWriter;
            _excelFactory = excelFactory;
            _registry = registry;
        }
        public bool StartExcelAndCheckAddInConnection()
        {
            Microsoft.Office.Core.COMAddIn excelAddin = null;
            Excel.AddIn addInObject = null;
            Excel.Application app;
            try
            {
                // Any exception from the factory, whatever its type, is replaced by a setup
                // exception carrying a tag; the original exception is not kept.
                app = _excelFactory.Create();
            }
            catch
            {
                throw new ExcelAddinSetupException("Microsoft Excel is not installed or its interoperability features are not working. If you have Microsoft Excel on your machine, please re-install and make sure it is properly licensed.")
                {
                    Tag = "ExcelAddIn_ExcelNotInstalledOrInteropNotWorking"
                };
            }

            //Can't interop (probably excel not enstalled)
            if (app == null)
            {
                // A factory that returns null without throwing yields false instead of an
                // exception, so callers see two different failure shapes.
                return false;
            }

            _logWriter.Trace("Excel version : " + (app.Version ?? "could not detect"));
            // Runs before the add-in scan; only its setup exception escapes from it, and other
            // failures inside it are merely logged.
            TryCheckIfWindowsStoreVersion(app);


            try
            {
                // Suppressing alerts and keeping the window hidden means no Excel prompt or window
                // shows during the check.
                app.DisplayAlerts = false;
                app.Visible = false;
                var comAddIns = app.COMAddIns;
                _logWriter.Trace("StartExcelAndCheckAddInConnection - COMAddIns.Count: " + comAddIns.Count);

                // With no COM add-ins at all, the add-in cannot be told apart from a broken
                // registration, so the result is false rather than the not-installed exception.
                if (comAddIns.Count == 0)
                {
                    _logWriter.Trace("StartExcelAndCheckAddInConnection - COMAddIns.Count 0, could not perform AddIn validation");
                    TryQuitExcel(app, addInObject);
                    return false;
                }

                // COM collections are indexed from 1, hence the inclusive upper bound; if several
                // add-ins share the description, the last one found is kept.
                for (var i = 1; i <= comAddIns.Count; i++)
                {
                    var comAddIn = comAddIns.Item(i);
                    _logWriter.Trace("StartExcelAndCheckAddInConnection - ComAddIn detected: " + comAddIn.Description);
                    if (comAddIn.Description == "UiPath Integration for Excel")
                    {
                        excelAddin = comAddIn;
                    }
                }

                //This will fail if Office "Disable all add-ins" policy is applied
                if (excelAddin != null && !excelAddin.Connect)
                {
                    // An add-in that is present but not connected is treated exactly like a
                    // missing one, so it ends in the setup exception below.
                    _logWriter.Trace("StartExcelAndCheckAddInConnection - Could not connect to UiPath ComAddIn");
                    excelAddin = null;
                }
            }
            catch (Exception ex)
            {
                // Any COM failure while reading the add-ins returns false after quitting Excel, in
                // contrast to a missing add-in, which throws.
                _logWriter.Trace("StartExcelAndCheckAddInConnection - COM error during AddIn validation checks: " + ex.Message);
                TryQuitExcel(app, addInObject);
                return false;
            }

            //Failed to connect to addin
            if (excelAddin == null)
            {
                // Reached when no matching add-in was found or it was not connected; the Tag lets
                // callers pick a message without parsing the text.
                _logWriter.Trace("StartExcelAndCheckAddInConnection - UiPath ComAddIn not registered correctly or not activated");
                TryQuitExcel(app, addInObject);
                throw new ExcelAddinSetupException("The UiPath Excel Add -in installation failed or the AddIn has been disabled by Microsoft Excel due to policy settings." +
                                                   "Please check its status by going into the File | Options | Add - ins or Trust Center Settings | Add - ins  in Microsoft Excel.")
                { Tag = "ExcelAddIn_InstallationFailedOrAddInDisabledBySystem" };
            }

            _logWriter.Trace("StartExcelAndCheckAddInConnection - Success");
            TryQuitExcel(app, addInObject);
            return true;
        }

        /// <summary>
        /// Compares Excel's install folder with the WindowsApps folder and throws a tagged setup
        /// exception when Excel lives under it. If either path is null the check is skipped.
        /// </summary>
        private void TryCheckIfWindowsStoreVersion(Excel.Application excelApp)
        {
            try
            {
                var windowsAppsPath = GetWindowsAppsFolder();
                var excelPath = excelApp.Path;
                _logWriter.Trace($"TryCheckIfWindowsStoreVersion - windowsAppsPath: {windowsAppsPath}");
                _logWriter.Trace($"TryCheckIfWindowsStoreVersion - excelPath: {excelPath}");
                if (windowsAppsPath == null || excelPath == null)
                    return;
                // Both paths are normalised and compared as a case-insensitive prefix; for
                // example, an excelPath of C:\Program Files\WindowsApps\X\root matches a
                // windowsAppsPath of C:\Program Files\WindowsApps.
                if (Path.GetFullPath(excelPath)?.StartsWith(Path.GetFullPath(windowsAppsPath), StringComparison.InvariantCultureIgnoreCase) == true)
                    throw new ExcelAddinSetupException("You are using a deprecated Microsoft Store installation of Excel which does not support COM addins. " +
                                                       "Please update your Microsoft Excel instalation")
                    { Tag = "ExcelAddIn_ExcelWindowsStoreDetected" };
            }
            catch (ExcelAddinSetupException)
            {
                // Rethrown explicitly so the general catch below does not swallow the intended
                // setup exception.
                throw;
            }
            catch (Exception e)
            {
                _logWriter.Trace($"CheckIfWindowsStoreVersion - {e}");
            }
        }

        /// <summary>
        /// Quit is called before ReleaseComObject because the COM reference must still be live to
        /// issue it. Errors here are logged only, so cleanup never replaces the caller's return
        /// value or exception.
        /// </summary>
        private void TryQuitExcel(Excel.Application excelApp, Excel.AddIn addInObj)
        {
            try
            {
                if (addInObj != null && Marshal.IsComObject(addInObj))
                {
                    Marshal.ReleaseComObject(addInObj);
                }
                if (excelApp != null)
                {
                    excelApp.Quit();
                    if (Marshal.IsComObject(excelApp))
                    {
                        Marshal.ReleaseComObject(excelApp);
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception e)
            {
                _logWriter.Trace("StartExcelAndCheckAddInConnection - failed closing Excel using Quit: " + e.Message);
            }
        }

        /// <summary>
        /// ProgramW6432 gives the 64-bit Program Files folder even from a 32-bit process; when it
        /// is absent, the process's own Program Files folder is used.
        /// </summary>
        private string GetWindowsAppsFolder()
        {
            var programFiles = Environment.GetEnvironmentVariable("ProgramW6432");
            if (string.IsNullOrEmpty(programFiles))
            {
                programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }
            return Path.Combine(programFiles, "WindowsApps");
        }
    }
}
