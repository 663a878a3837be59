/*
 * Picks which running Excel instance should serve a workbook and which ones should be quit. Each
 * IdentifyInstance overload passes two filters to IdentifyInstanceInternal: one finds instances
 * already holding the file, the other finds fallback instances under user control. Instances
 * holding the file are narrowed first by user control, then by a loaded UiPath add-in. If neither
 * rule keeps any of them, they all become instances to quit. Every instance that is neither kept
 * nor marked to quit has its COM object released before the result is returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;

using UiPath.Excel.Properties;

namespace UiPath.Excel.Helpers
{
    /// <summary>
    /// Identifies the Excel instance that has opened the file on the specified path
    /// It also looks for the "hinted" file name, in case the workbook is loaded 
    /// from AutoRecovery with a new generated name.
    /// </summary>
    internal class AutoCompleteExcelAnalyzer
    {
        /// <summary>
        /// Supplies the list of running Excel instances that every lookup starts from.
        /// </summary>
        private readonly IExcelInstanceFinder _findService;
        /// <summary>
        /// Only IsExpectedFile reads this, to resolve OneDrive folders. It is not null-checked, so
        /// a null value fails only when a web-hosted workbook is examined.
        /// </summary>
        private readonly IEnvironmentWrapper _environmentService;

        public AutoCompleteExcelAnalyzer()
            : this(new ExcelInstanceFinder(), new EnvironmentWrapper())
        { }

        public AutoCompleteExcelAnalyzer(IExcelInstanceFinder service, IEnvironmentWrapper environmentService)
        {
            _findService = service ?? throw new ArgumentNullException(nameof(service));
            _environmentService = environmentService;
        }

        /// <summary>
        /// Matches by folder plus file name, so IsExpectedFile can also find OneDrive-synced
        /// workbooks whose FullName is a web address.
        /// </summary>
        public ExcelAnalyzerResult IdentifyInstance(string path, string name)
        {
            return IdentifyInstanceInternal(
                instances => instances.Where(
                    app => app.Workbooks.Any(
                        w => IsExpectedFile(path, name, w))),
                instances => instances.Where(
                    app => app.Workbooks.Any(w => w.Name != name) && app.ExcelApp.UserControl));
        }

        /// <summary>
        /// Matches only on an exact FullName. The fallback filter compares each workbook Name
        /// against the whole filePath.
        /// </summary>
        public ExcelAnalyzerResult IdentifyInstance(string filePath)
        {
            return IdentifyInstanceInternal(
                instances => instances.Where(
                    app => app.Workbooks.Any(w => w.FullName == filePath)),
                instances => instances.Where(
                    app => app.Workbooks.Any(w => w.Name != filePath) && app.ExcelApp.UserControl));
        }

        /// <summary>
        /// Both filters run on the same snapshot from the finder. The fallback filter is used only
        /// when no candidate holds the file. In that case no instance is marked to quit and
        /// DocumentIsOpen stays false.
        /// </summary>
        private ExcelAnalyzerResult IdentifyInstanceInternal(
            Func<IEnumerable<ExcelInstanceDetails>, IEnumerable<ExcelInstanceDetails>> getCandidates,
            Func<IEnumerable<ExcelInstanceDetails>, IEnumerable<ExcelInstanceDetails>> getGoodInstances)
        {
            IList<ExcelInstanceDetails> goodInstances = new List<ExcelInstanceDetails>();
            IList<ExcelInstanceDetails> needToQuitInstances = new List<ExcelInstanceDetails>();
            var documentAlreadyOpen = false;

            // Materialized into a list because the finally block removes kept instances from it
            // and releases whatever is left.
            var allInstances = _findService.GetRunningInstances().ToList();
            try
            {
                var interestingInstances = getCandidates(allInstances).ToList();

                if (interestingInstances.Any())
                {
                    ProcessFileAlreadyOpened(interestingInstances, ref goodInstances, ref needToQuitInstances);
                    documentAlreadyOpen = goodInstances.Any();
                }
                else
                {
                    goodInstances = getGoodInstances(allInstances).ToList();
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
            }
            finally
            {
                // Kept and to-quit instances are taken out of the release list here because the
                // caller still needs their COM objects.
                foreach (var goodInstance in goodInstances)
                {
                    allInstances.Remove(goodInstance);
                }

                foreach (var needQuitInstance in needToQuitInstances)
                {
                    allInstances.Remove(needQuitInstance);
                }

                ReleaseInstances(allInstances);
            }

            // When several instances qualify, the first one in finder order is returned as
            // ExcelInstance.
            return new ExcelAnalyzerResult
            {
                ExcelInstance = goodInstances.FirstOrDefault(),
                NeedToQuitInstances = needToQuitInstances,
                DocumentIsOpen = documentAlreadyOpen
            };
        }

        internal bool IsExpectedFile(string path, string name, WorkbookDetails w)
        {
            string ReplaceDirectorySeparator(string s) => s.Replace("\\", "/");

            // Each variable is tried in turn. The first one whose folder prefixes path and yields
            // a matching tail returns true; otherwise the exact comparison below decides.
            var oneDriveVariables = new[] { "OneDrive", "OneDriveCommercial", "OneDriveConsumer" };
            var wfp = ReplaceDirectorySeparator(w.FullName);
            // Only web-hosted workbooks get the OneDrive check. A local FullName goes straight to
            // the Path.Combine comparison.
            if (wfp.StartsWith("http://") || wfp.StartsWith("https://"))
            {
                foreach (var v in oneDriveVariables)
                {
                    var oneDriveDir = _environmentService.GetEnvironmentVariable(v);
                    if (oneDriveDir != null && path.StartsWith(oneDriveDir))
                    {
                        var oneDrivePath = path.Substring(oneDriveDir.Length);
                        oneDrivePath = ReplaceDirectorySeparator(oneDrivePath.Length == 0
                            ? name : oneDrivePath + "/" + name);
                        if (wfp.EndsWith(oneDrivePath))
                        {
                            return true;
                        }
                    }
                }
            }

            // regular path and file name
            return w.FullName == Path.Combine(path, name);
        }

        /// <summary>
        /// theGood is replaced rather than appended to, and theBad is set only when neither rule
        /// keeps any candidate.
        /// </summary>
        private static void ProcessFileAlreadyOpened(IList<ExcelInstanceDetails> candidates,
            ref IList<ExcelInstanceDetails> theGood, ref IList<ExcelInstanceDetails> theBad)
        {
            // Instances under user control win first. The add-in check runs only when none are,
            // and it sets UiPathAddInStatus on each candidate it inspects.
            theGood = candidates.Where(a => a.ExcelApp.UserControl).ToList();

            if (!theGood.Any())
            {
                theGood = candidates.Where(DeterminePluginStatus).ToList();
            }
            if (!theGood.Any())
            {
                // Every candidate that holds the file but passes neither rule ends up here, for
                // the caller to quit.
                theBad = candidates.ToList();
            }
        }

        /// <summary>
        /// Determines the status of the add-in, and sets the UiPathAddInStatus accordingly
        /// The report is true only for when the add-in is installed and loaded.
        /// </summary>
        /// <param name="instance"></param>
        /// <returns>true if the add-in is installed and loaded, false otherwise</returns>
        private static bool DeterminePluginStatus(ExcelInstanceDetails instance)
        {
            COMAddIns addins = null;
            COMAddIn pluginInfo = null;

            try
            {
                try
                {
                    addins = instance.ExcelApp.COMAddIns;
                    // A failed lookup is only logged. pluginInfo then stays null, so the instance
                    // is reported as NotInstalled.
                    pluginInfo = addins.Item("UiPath.Integration.ExcelAddIn");
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                }

                if (pluginInfo == null)
                {
                    instance.UiPathAddInStatus = UiPathAddInStatus.NotInstalled;
                    return false;
                }
                else if (!pluginInfo.Connect)
                {
                    instance.UiPathAddInStatus = UiPathAddInStatus.InstalledButDeactivated;
                    return false;
                }

                // A connected add-in with a null Object is reported as Unknown and is not counted
                // as usable.
                if (pluginInfo.Object == null)
                {
                    instance.UiPathAddInStatus = UiPathAddInStatus.Unknown;
                    return false;
                }
                else
                {
                    instance.UiPathAddInStatus = UiPathAddInStatus.InstalledAndOk;
                    return true;
                }
            }
            catch (Exception e)
            {
                // Reached when reading Connect or Object throws; the instance is then treated as
                // unusable.
                Trace.TraceError(e.Message);

                instance.UiPathAddInStatus = UiPathAddInStatus.Unknown;
                return false;
            }
            finally
            {
                // Both COM objects are released here whichever branch returned, including the
                // early returns above.
                if (addins != null)
                {
                    Marshal.ReleaseComObject(addins);
                }
                if (pluginInfo != null)
                {
                    Marshal.ReleaseComObject(pluginInfo);
                }
            }
        }

        private void ReleaseInstances(IEnumerable<ExcelInstanceDetails> instances)
        {
            foreach (var instance in instances)
            {
                // you cannot use instance.Dispose() because it creates a second relcamation pass from DM
                Marshal.ReleaseComObject(instance.ExcelApp);
            }
        }
    }
}
