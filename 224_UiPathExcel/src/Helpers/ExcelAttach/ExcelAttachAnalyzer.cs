/*
 * Finds running Excel instances that have a given workbook open and hands back only the chosen
 * ones, releasing the COM reference of every other instance it enumerated. Runtime lookups match
 * an existing local file by exact path or a sanitized SharePoint URL. Local paths can also match a
 * OneDrive URL. Design-time lookups, when several instances hold the file, prefer user-controlled
 * ones, then ones with the UiPath add-in active. SolveConflicts reuses the runtime lookup to find
 * copies of a file open in processes other than the target, then closes them, asks the user, or
 * throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using UiPath.Excel.Activities.API;
using UiPath.Excel.Properties;
using UiPath.Shared;

namespace UiPath.Excel.Helpers.ExcelAttach;

internal class ExcelAttachAnalyzer : IExcelAttachAnalyzer
{
    private readonly IExcelInstanceFinder _findService;
    private readonly IEnvironmentWrapper _environmentService;
    private readonly IDialogService _dialogService;

    public ExcelAttachAnalyzer()
        : this(new ExcelInstanceFinder(), new EnvironmentWrapper(), new DialogService())
    {
    }

    public ExcelAttachAnalyzer(IExcelInstanceFinder service, IEnvironmentWrapper environmentService, IDialogService dialogService)
    {
        // Only the finder is null-checked. The environment service is used only by IsExpectedFile
        // for web paths, and the dialog service only by the PromptUser branch.
        _findService = service ?? throw new ArgumentNullException(nameof(service));
        _environmentService = environmentService;
        _dialogService = dialogService;
    }

    public ExcelAnalyzerResult IdentifyRuntimeInstancesByDocumentPath(string fullPath, bool throwIfFileDoesNotExist = false)
    {
        // The search stops at the first instance holding the file. FirstOrDefault gives null when
        // nothing matched and throwing is off.
        return IdentifyRuntimeInstancesInternal(fullPath, true, throwIfFileDoesNotExist).FirstOrDefault();
    }

    public ExcelAnalyzerResult IdentifyInstanceByProcessId(int processId)
    {
        var result = new ExcelAnalyzerResult { DocumentIsOpen = false };
        // The instance whose Pid matches stays referenced for the caller, and every other
        // instance's COM object is released. If no Pid matches, ExcelInstance is left unset and
        // DocumentIsOpen is false.
        foreach (var instance in _findService.GetRunningInstances().ToList())
        {
            if (instance.Pid == processId)
            {
                result.ExcelInstance = instance;
            }
            else
            {
                ReleaseInstance(instance);
            }
        }

        return result;
    }

    /// <summary>
    /// None (attach without solving the conflict) returns before any lookup. Instances in the target process are
    /// never closed. This method returns true or throws.
    /// </summary>
    public bool SolveConflicts(string filePath, int targetProcessId, ExcelFileConflictResolution fileConflictResolution)
    {
        if (fileConflictResolution == ExcelFileConflictResolution.None)
        {
            return true;
        }

        // Every instance holding the file is collected, including the one in the target process,
        // because the finally block releases all of them.
        var instancesContainingFile = IdentifyRuntimeInstancesInternal(filePath, onlyFirst: false, throwIfFileIsNotOpen: false);
        try
        {
            // This lazy filter is re-evaluated at each use. Example: with the file open in
            // processes 100 and 200 and a target of 200, only the instance in process 100 is
            // yielded.
            var conflictResults = instancesContainingFile.Where(r => r.ExcelInstance.Pid != targetProcessId);

            switch (fileConflictResolution)
            {
                case ExcelFileConflictResolution.CloseWithoutSaving:
                    // With no conflicts, nothing is closed and the call still succeeds.
                    CloseFoundWorkbooks(conflictResults);
                    return true;
                case ExcelFileConflictResolution.ThrowException:
                    if (conflictResults.Any())
                    {
                        ThrowFileConflictException(filePath, conflictResults);
                        return false;
                    }

                    break;
                case ExcelFileConflictResolution.PromptUser:
                    if (conflictResults.Any())
                    {
                        var messageBuilder = new StringBuilder();
                        messageBuilder.AppendLine(string.Format(UiPath_Excel.ExcelSolveConflicts_PromptUserQuestion, filePath));
                        foreach (var conflict in conflictResults)
                        {
                            messageBuilder.AppendLine(string.Format(UiPath_Excel.ExcelSolveConflicts_OtherProcessID, conflict.ExcelInstance.Pid));
                        }

                        // Confirming closes the other copies. Declining throws the same conflict
                        // error as ThrowException.
                        if (_dialogService.ShowQuestion(messageBuilder.ToString(), null, null))
                        {
                            CloseFoundWorkbooks(conflictResults);
                            return true;
                        }

                        ThrowFileConflictException(filePath, conflictResults);
                    }

                    break;
            }
        }
        finally
        {
            // All COM references found by this lookup are released here, whichever branch ran or
            // threw, so none outlive the call.
            ReleaseInstances(instancesContainingFile.Select(r => r.ExcelInstance));
        }

        return true;
    }

    public ExcelAnalyzerResult IdentifyDesignTimeInstance(string path, string name)
    {
        // The first selector finds instances holding path plus name, or its OneDrive URL. If none
        // do, the second takes user-controlled instances that have some workbook with a different
        // name, so an instance with no workbooks never qualifies.
        return IdentifyDesignTimeInstanceInternal(
            instances =>
                instances.Where(app =>
                    app.Workbooks.Any(w => IsExpectedFile(path, name, w))),
            instances =>
                instances.Where(app =>
                    app.Workbooks.Any(w => w.Name != name) && app.ExcelApp.UserControl));
    }

    public ExcelAnalyzerResult IdentifySharePointDesignTimeInstance(string sharePointPath)
    {
        // This uses the same two-stage search as IdentifyDesignTimeInstance, keyed on the
        // SharePoint address compared with each workbook's FullName.
        return IdentifyDesignTimeInstanceInternal(
            instances =>
                instances.Where(app =>
                    app.Workbooks.Any(w => w.FullName.ArePathsTheSame(sharePointPath))),
            instances =>
                instances.Where(app =>
                    app.Workbooks.Any(w => w.Name != sharePointPath) && app.ExcelApp.UserControl));
    }

    internal bool IsExpectedFile(string path, string name, WorkbookDetails w)
    {
        static string ReplaceDirectorySeparator(string s) => s.Replace("\\", "/");

        string[] oneDriveEnvironmentVariables = ["OneDrive", "OneDriveCommercial", "OneDriveConsumer"];

        // Slashes are normalized only for the web-address checks. Local paths are compared as
        // given.
        var workbookFullPath = ReplaceDirectorySeparator(w.CombinedPath);
        if (!workbookFullPath.StartsWith("http://") && !workbookFullPath.StartsWith("https://"))
        {
            // Non-web workbooks need an exact, case-sensitive match with Path.Combine(path, name).
            return w.CombinedPath == Path.Combine(path, name);
        }

        // For a web address, the local path is reduced to its part under each OneDrive root.
        // Example: with root C:\Sync\OneDrive, path C:\Sync\OneDrive\Docs and name a.xlsx, the
        // suffix is "/Docs/a.xlsx", which matches any URL ending that way. When path is the root
        // itself, the suffix is just the name.
        foreach (var oneDriveEnvironmentVariable in oneDriveEnvironmentVariables)
        {
            var oneDrive = _environmentService.GetEnvironmentVariable(oneDriveEnvironmentVariable);
            if (oneDrive is not null && path.StartsWith(oneDrive))
            {
                var suffix = path.Substring(oneDrive.Length);
                suffix = ReplaceDirectorySeparator(suffix.Length == 0
                    ? name
                    : suffix + "/" + name);

                if (workbookFullPath.EndsWith(suffix))
                {
                    return true;
                }
            }
        }

        // No OneDrive root produced a match, so the exact comparison decides.
        return w.CombinedPath == Path.Combine(path, name);
    }

    private ExcelAnalyzerResult IdentifyDesignTimeInstanceInternal(
        Func<IEnumerable<ExcelInstanceDetails>, IEnumerable<ExcelInstanceDetails>> getInstancesWhereTheFileIsOpened,
        Func<IEnumerable<ExcelInstanceDetails>, IEnumerable<ExcelInstanceDetails>> getGoodInstances)
    {
        IList<ExcelInstanceDetails> appDetailsList = new List<ExcelInstanceDetails>();
        bool documentIsOpen = false;
        var instances = _findService.GetRunningInstances().ToList();
        try
        {
            // The list is materialized so that Any and the ranking below do not re-run the
            // predicate over COM objects.
            var instancesContainingFile = getInstancesWhereTheFileIsOpened(instances).ToList();
            if (instancesContainingFile.Any())
            {
                ProcessFileAlreadyOpened(instancesContainingFile, ref appDetailsList);
                // The candidate list cannot be empty here, because the ranking's last tier keeps
                // all containing instances. This flag is therefore true whenever the file was
                // found.
                documentIsOpen = appDetailsList.Any();
            }
            else
            {
                // The fallback branch leaves documentIsOpen false.
                appDetailsList = getGoodInstances(instances).ToList();
            }
        }
        catch (Exception)
        {
            // ignored
        }
        finally
        {
            // Only the candidates are spared from release, and the first of them becomes the
            // result owned by the caller. Everything else is released, including whatever had not
            // been chosen when an exception was swallowed.
            foreach (var appDetails in appDetailsList)
            {
                instances.Remove(appDetails);
            }

            ReleaseInstances(instances);
        }

        return new ExcelAnalyzerResult
        {
            ExcelInstance = appDetailsList.FirstOrDefault(),
            DocumentIsOpen = documentIsOpen
        };
    }

    private IEnumerable<ExcelAnalyzerResult> IdentifyRuntimeInstancesInternal(string fullPath, bool onlyFirst, bool throwIfFileIsNotOpen)
    {
        var results = new List<ExcelAnalyzerResult>();
        var instances = _findService.GetRunningInstances().ToList();
        var sanitizedPath = fullPath;
        try
        {
            Func<WorkbookDetails, bool> selector;
            // Local paths are made absolute and match only if the file exists on disk; otherwise
            // the selector matches nothing. Other paths are treated as SharePoint URLs and
            // compared after sanitizing.
            if (PathExtensions.IsLocalExcelFile(fullPath))
            {
                sanitizedPath = Path.GetFullPath(fullPath);
                var directory = Path.GetDirectoryName(sanitizedPath);
                var documentName = Path.GetFileName(sanitizedPath);

                if (File.Exists(sanitizedPath))
                {
                    selector = w => IsExpectedFile(directory, documentName, w);
                }
                else
                {
                    selector = _ => false;
                }
            }
            else
            {
                sanitizedPath = PathExtensions.SanitizeExcelSharePointUrl(fullPath);
                selector = w => w.FullName.ArePathsTheSame(sanitizedPath);
            }

            foreach (var excelInstanceDetail in instances)
            {
                var workbookList = excelInstanceDetail.Workbooks.Where(w => selector(w));
                if (workbookList.Any())
                {
                    // Only the first matching workbook of an instance is kept as FoundWorkbook,
                    // which CloseFoundWorkbooks later closes.
                    results.Add(new ExcelAnalyzerResult { DocumentIsOpen = true, ExcelInstance = excelInstanceDetail, FoundWorkbook = workbookList.First() });
                    // With onlyFirst set, later instances are not examined and are released in the
                    // finally block.
                    if (onlyFirst)
                    {
                        break;
                    }
                }
            }
        }
        catch (Exception)
        {
            // ignored
        }
        finally
        {
            // Instances placed in results are returned unreleased; all the rest are released here.
            foreach (var result in results)
            {
                instances.Remove(result.ExcelInstance);
            }

            ReleaseInstances(instances);
        }

        // This throws when nothing matched, whether the file is missing, not open, or the search
        // failed with a swallowed exception. The message uses the sanitized path.
        return throwIfFileIsNotOpen && !results.Any()
            ? throw new ExcelException(string.Format(UiPath_Excel.FileDoesNotExists, sanitizedPath))
            : results;
    }

    private static void ProcessFileAlreadyOpened(IList<ExcelInstanceDetails> instancesContainingFile, ref IList<ExcelInstanceDetails> theGood)
    {
        // Three tiers are tried, and the first non-empty one wins: user-controlled instances, then
        // those with the UiPath add-in active, then all containing instances. Example: if two
        // instances hold the file, neither is user-controlled, and one has the add-in running,
        // only that one is chosen.
        theGood = instancesContainingFile
            .Where(a => a.ExcelApp.UserControl)
            .ToList();

        if (!theGood.Any())
        {
            // DeterminePluginStatus also records UiPathAddInStatus on each instance it checks.
            theGood = instancesContainingFile
                .Where(DeterminePluginStatus)
                .ToList();
        }

        if (!theGood.Any())
        {
            theGood = instancesContainingFile;
        }
    }

    private static bool DeterminePluginStatus(ExcelInstanceDetails ins)
    {
        Microsoft.Office.Core.COMAddIns? addins = null;
        Microsoft.Office.Core.COMAddIn? addin = null;
        try
        {
            // A failing lookup leaves addin null, and that is reported as NotInstalled.
            try
            {
                addins = ins.ExcelApp.COMAddIns;
                const string myAddinProgId = "UiPath.Integration.ExcelAddIn";
                addin = addins.Item(myAddinProgId);
            }
            catch (Exception)
            {
                // ignored
            }

            if (addin is null)
            {
                ins.UiPathAddInStatus = UiPathAddInStatus.NotInstalled;
                return false;
            }

            if (!addin.Connect)
            {
                ins.UiPathAddInStatus = UiPathAddInStatus.InstalledButDeactivated;
                return false;
            }

            // An add-in that is connected but exposes no object counts as Unknown rather than
            // usable.
            if (addin.Object == null)
            {
                ins.UiPathAddInStatus = UiPathAddInStatus.Unknown;
                return false;
            }

            ins.UiPathAddInStatus = UiPathAddInStatus.InstalledAndOk;
            return true;
        }
        catch (Exception)
        {
            // Errors while reading Connect or Object also yield Unknown.
            ins.UiPathAddInStatus = UiPathAddInStatus.Unknown;
            return false;
        }
        finally
        {
            // Both add-in COM wrappers are released on every path. The Excel application itself
            // stays with its instance.
            if (addins is not null)
            {
                Marshal.ReleaseComObject(addins);
            }

            if (addin is not null)
            {
                Marshal.ReleaseComObject(addin);
            }
        }
    }

    private static void ReleaseInstances(IEnumerable<ExcelInstanceDetails> instances)
    {
        foreach (var instance in instances)
        {
            ReleaseInstance(instance);
        }
    }

    private static void ReleaseInstance(ExcelInstanceDetails instance)
    {
        // Null or non-COM ExcelApp values are skipped, since ReleaseComObject accepts only COM
        // objects.
        if (instance.ExcelApp is not null && Marshal.IsComObject(instance.ExcelApp))
        {
            Marshal.ReleaseComObject(instance.ExcelApp);
        }
    }

    private static void ThrowFileConflictException(string filePath, IEnumerable<ExcelAnalyzerResult> otherProcessResults)
    {
        // The message names the file and lists each other process id on its own line.
        var messageBuilder = new StringBuilder();
        messageBuilder.AppendLine(string.Format(UiPath_Excel.ExcelSolveConflicts_FileAlreadyOpenInAnotherProcess, filePath));
        foreach (var conflict in otherProcessResults)
        {
            messageBuilder.AppendLine(string.Format(UiPath_Excel.ExcelSolveConflicts_OtherProcessID, conflict.ExcelInstance.Pid));
        }

        throw new ExcelException(messageBuilder.ToString());
    }

    private void CloseFoundWorkbooks(IEnumerable<ExcelAnalyzerResult> otherProcessResults)
    {
        foreach (var result in otherProcessResults)
        {
            // Each conflicting instance closes only the workbook found for it, discarding unsaved
            // changes.
            _findService.CloseWorkbookWithoutSaving(result.ExcelInstance, result.FoundWorkbook);
        }
    }
}
