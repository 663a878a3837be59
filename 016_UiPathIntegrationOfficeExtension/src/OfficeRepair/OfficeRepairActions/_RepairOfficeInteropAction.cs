/*
 * Runs one set of Office interop registry repair steps in three modes: changing the registry,
 * producing a .reg script, or printing the plan. RepairOfficeInteropAction holds the
 * per-application data, and a subclass supplies the steps in RepairTypeLibRegistryEntries. The
 * public entry points each build a different IRepairActionExecutor and pass it through the fixed
 * sequence of StartExecutionAction, the steps, then EndExecutionAction. Each mode's executor wraps
 * a BaseConsoleLoggerActionExecutor, which traces every create, set and delete step and counts it.
 * The wrapping executor reads that count at the end to report how many operations ran, or that
 * none were needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions.ActionExecutors;
using UiPath.Integration.OfficeExtensions.Utils;

namespace UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions
{
    /// <summary>
    /// Subclasses describe their repairs only as calls on the executor they receive, so the same
    /// logic serves for applying, scripting and previewing.
    /// </summary>
    internal abstract class RepairOfficeInteropAction
    {
        protected readonly OfficeAppInfo _officeInfo;
        protected readonly IConsoleLogger _consoleLogger;
        protected readonly IRegistry _registry;
        protected readonly StringBuilder _scriptBuilder;
        protected readonly IEnvironmentBitnessService _environmentBitnessService;

        public OfficeAppType OfficeApp => _officeInfo.AppType;

        /// <summary>
        /// Win64 for x64 Office, otherwise Win32; BadOfficeBitnessSubFolder below is always the
        /// opposite value.
        /// </summary>
        protected string OfficeBitnessSubFolder => _officeInfo.Bitness == OfficeBitness.x64 ? "Win64" : "Win32";
        protected string BadOfficeBitnessSubFolder => _officeInfo.Bitness == OfficeBitness.x64 ? "Win32" : "Win64";

        protected RepairOfficeInteropAction(OfficeAppInfo officeInfo, IConsoleLogger consoleLogger, IRegistry registry,
            IEnvironmentBitnessService environmentBitnessService)
        {
            _officeInfo = officeInfo;
            _consoleLogger = consoleLogger;
            _registry = registry;
            _environmentBitnessService = environmentBitnessService;
            _scriptBuilder = new StringBuilder();
        }

        public void Repair()
        {
            // Only this entry point uses an executor whose PerformsWriteOperations is true.
            var actionExecutor = new ChangeRegistriesActionExecutor(new BaseConsoleLoggerActionExecutor(_consoleLogger));
            ExecuteForExecutor(actionExecutor);
        }

        public string GenerateScript()
        {
            var registryExecutor = new GenerateScriptActionExecutor(new BaseConsoleLoggerActionExecutor(_consoleLogger));
            ExecuteForExecutor(registryExecutor);
            // A new executor is built on each call, so every script starts with its own header and
            // holds only this run's steps.
            return registryExecutor.GetSteps();
        }

        public string GenerateScript(out IEnumerable<string> affectedKeys)
        {
            var registryExecutor = new GenerateScriptActionExecutor(new BaseConsoleLoggerActionExecutor(_consoleLogger));
            ExecuteForExecutor(registryExecutor);
            // Lists the full key names touched by the script, with each name appearing once.
            affectedKeys = registryExecutor.AffectedKeys;
            return registryExecutor.GetSteps();
        }

        public void WriteExecutionPlanToConsole()
        {
            var actionExecutor = new WritePlanToConsoleActionExecutor(new BaseConsoleLoggerActionExecutor(_consoleLogger));
            ExecuteForExecutor(actionExecutor);
        }

        /// <summary>
        /// The fixed order matters because the end step reports the operation count gathered while
        /// the subclass steps ran.
        /// </summary>
        private void ExecuteForExecutor(IRepairActionExecutor actionExecutor)
        {
            actionExecutor.StartExecutionAction(_officeInfo.AppType);
            RepairTypeLibRegistryEntries(actionExecutor);
            actionExecutor.EndExecutionAction(_officeInfo.AppType);
        }

        protected abstract void RepairTypeLibRegistryEntries(IRepairActionExecutor actionExecutor);

    }
}

namespace UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions.ActionExecutors
{
    /// <summary>
    /// Logs each step through the wrapped logger and then applies it to the real key, so the count
    /// reflects steps actually attempted.
    /// </summary>
    internal class ChangeRegistriesActionExecutor : IRepairActionExecutor
    {
        private readonly BaseConsoleLoggerActionExecutor _logActionExecutor;

        /// <summary>
        /// The logger may be omitted; every use is null-conditional, and without it nothing is
        /// traced or counted.
        /// </summary>
        public ChangeRegistriesActionExecutor(BaseConsoleLoggerActionExecutor logActionExecutor = null)
        {
            _logActionExecutor = logActionExecutor;
        }

        public bool PerformsWriteOperations => true;

        public void StartExecutionAction(OfficeAppType currentAppType)
        {
            _logActionExecutor?.StartExecutionAction(currentAppType);
            _logActionExecutor?.Log($">>>Running {currentAppType} Interop repair actions<<<{Environment.NewLine}");
        }

        public void EndExecutionAction(OfficeAppType currentAppType)
        {
            // The count comes from the logger, so it stays empty when no logger was supplied.
            _logActionExecutor?.Log($"{Environment.NewLine}>>>Done. {_logActionExecutor?.NumberOfPerformedOperations} action(s) executed<<<");
            _logActionExecutor?.Log(string.Format(Properties.Resources.OfficeRepairWindow_Message_ScriptExecuted,
                currentAppType));
        }

        public IRegistryKey CreateKeyAction(IRegistryKey registryKey, string keyName)
        {
            // A null parent key skips the step entirely, so it is neither logged nor counted, and
            // null is returned to the caller.
            if (registryKey == null)
                return null;

            _logActionExecutor?.CreateKeyAction(registryKey, keyName);
            return registryKey?.CreateSubKey(keyName);
        }

        public void SetValueAction(IRegistryKey registryKey, string keyName, string value)
        {
            if (registryKey == null)
                return;

            _logActionExecutor?.SetValueAction(registryKey, keyName, value);
            registryKey?.SetValue(keyName, value);
        }

        public void DeleteSubTreeAction(IRegistryKey registryKey, string keyToDelete, bool throwOnMissingKey = false)
        {
            if (registryKey == null)
                return;

            _logActionExecutor?.DeleteSubTreeAction(registryKey, keyToDelete, throwOnMissingKey);
            registryKey?.DeleteSubKeyTree(keyToDelete, throwOnMissingKey);
        }
    }

    /// <summary>
    /// Builds the text of a .reg file from the steps instead of changing the registry, and collects
    /// the full names of the keys it touches.
    /// </summary>
    internal class GenerateScriptActionExecutor : IRepairActionExecutor
    {
        private readonly BaseConsoleLoggerActionExecutor _logActionExecutor;
        private readonly StringBuilder _scriptBuilder = new StringBuilder();
        /// <summary>
        /// A set, so a key reached by several steps is listed once.
        /// </summary>
        private readonly HashSet<string> _affectedKeys = new HashSet<string>();
        public IEnumerable<string> AffectedKeys => _affectedKeys.AsEnumerable();

        public GenerateScriptActionExecutor(BaseConsoleLoggerActionExecutor logActionExecutor)
        {
            _logActionExecutor = logActionExecutor;
        }

        public bool PerformsWriteOperations => false;

        public void StartExecutionAction(OfficeAppType currentAppType)
        {
            _logActionExecutor?.StartExecutionAction(currentAppType);
            _logActionExecutor?.Log(">>>" + string.Format(Properties.Resources.InteropRepair_WriteExecutionPlanToConsole_StartMessage_Template, currentAppType) + $" <<<{Environment.NewLine}");
            // The version header a .reg file must start with, followed by a blank line.
            _scriptBuilder.AppendLine("Windows Registry Editor Version 5.00");
            _scriptBuilder.AppendLine();
        }

        public void EndExecutionAction(OfficeAppType currentAppType)
        {
            _logActionExecutor?.EndExecutionAction(currentAppType);

            // A run with no counted steps logs the no-action message and skips the count message.
            if (_logActionExecutor?.NumberOfPerformedOperations == 0)
            {
                _logActionExecutor?.Log($"{Environment.NewLine}>>>{Properties.Resources.ExcelInteropRepair_GenerateScript_NoActions}<<<");
                return;
            }

            _logActionExecutor?.Log($"{Environment.NewLine}>>>{string.Format(Properties.Resources.ExcelInteropRepair_GenerateScript_ActionsPerformed, _logActionExecutor?.NumberOfPerformedOperations)}<<<");

        }
        public void DeleteSubTreeAction(IRegistryKey registryKey, string keyToDelete, bool throwOnMissingKey = false)
        {
            if (registryKey == null) return;

            _logActionExecutor?.DeleteSubTreeAction(registryKey, keyToDelete, throwOnMissingKey);

            var fullKeyName = registryKey?.GetFullKeyName(keyToDelete);
            // In .reg syntax, a key name in brackets prefixed with "-" deletes that key and its
            // subkeys.
            _scriptBuilder.AppendLine("[-" + fullKeyName + "]");
            _scriptBuilder.AppendLine();

            _affectedKeys.Add(fullKeyName);
        }

        public IRegistryKey CreateKeyAction(IRegistryKey registryKey, string keyName)
        {
            if (registryKey == null)
                return null;

            var fullKeyName = registryKey?.GetFullKeyName(keyName);
            // Opens a key section with no blank line after it, so value lines written next fall
            // under this header.
            _scriptBuilder.AppendLine("[" + fullKeyName + "]");
            _affectedKeys.Add(fullKeyName);
            // Hands back the logger's returned key rather than a real one, so later steps on the
            // child key are scripted, not performed.
            return _logActionExecutor.CreateKeyAction(registryKey, keyName);
        }

        public void SetValueAction(IRegistryKey registryKey, string keyName, string value)
        {
            _logActionExecutor.SetValueAction(registryKey, keyName, value);
            // Writes the default value with backslashes doubled; for example, C:\A becomes
            // "C:\\A". The line names no key itself, so it applies to the most recent bracketed
            // header, and keyName only feeds the affected-keys set.
            _scriptBuilder.AppendLine("@=\"" + value?.Replace("\\", "\\\\") + "\"");
            _scriptBuilder.AppendLine();
            var fullKeyName = registryKey?.GetFullKeyName(keyName);
            _affectedKeys.Add(fullKeyName);
        }

        /// <summary>
        /// Returns the text built so far and empties the builder, so a second call returns only
        /// what was added in between.
        /// </summary>
        public string GetSteps()
        {
            var currentSteps = _scriptBuilder.ToString();
            _scriptBuilder.Clear();

            return currentSteps;
        }
    }

    /// <summary>
    /// Tracks how many repair operations were logged during a run.
    /// </summary>
    internal class ActionCounter
    {
        public int NumberOfOperations { get; private set; }

        public void IncrementNumberOfOperations()
        {
            NumberOfOperations++;
        }
    }

    /// <summary>
    /// Base logger that each wrapping executor calls first; it traces every step, counts it, and
    /// touches no real key.
    /// </summary>
    internal class BaseConsoleLoggerActionExecutor : IRepairActionExecutor
    {
        private readonly IConsoleLogger _consoleLogger;
        private readonly ActionCounter _actionCounter = new ActionCounter();

        public int NumberOfPerformedOperations => _actionCounter.NumberOfOperations;

        public BaseConsoleLoggerActionExecutor(IConsoleLogger consoleLogger)
        {
            _consoleLogger = consoleLogger;
        }

        public bool PerformsWriteOperations => false;

        public void StartExecutionAction(OfficeAppType currentAppType)
        {
            _consoleLogger.Trace($"Checking interop registry entries...");
        }

        public void EndExecutionAction(OfficeAppType currentAppType)
        {
        }

        public void DeleteSubTreeAction(IRegistryKey registryKey, string keyToDelete, bool throwOnMissingKey = false)
        {
            _actionCounter.IncrementNumberOfOperations();
            _consoleLogger.Trace($"Deleting registry key: {registryKey?.GetFullKeyName(keyToDelete)}");
        }

        public IRegistryKey CreateKeyAction(IRegistryKey registryKey, string keyName)
        {
            _actionCounter.IncrementNumberOfOperations();
            _consoleLogger.Trace($"Creating registry key: {registryKey?.GetFullKeyName(keyName)}");
            // Returns a DummyRegistryKey named after the child's full path, so callers receive a
            // non-null key to pass to later steps.
            return new DummyRegistryKey(registryKey?.GetFullKeyName(keyName));
        }

        public void SetValueAction(IRegistryKey registryKey, string keyName, string value)
        {
            _actionCounter.IncrementNumberOfOperations();
            _consoleLogger.Trace($"Setting registry value for key: {registryKey?.GetFullKeyName(keyName)} to {value}");
        }

        public void Log(string toWrite)
        {
            _consoleLogger.Trace(toWrite);
        }
    }

    /// <summary>
    /// Preview mode: forwards every step to the logger so the plan is traced and counted without
    /// writing anything.
    /// </summary>
    internal class WritePlanToConsoleActionExecutor : IRepairActionExecutor
    {
        private readonly BaseConsoleLoggerActionExecutor _logActionExecutor;

        public WritePlanToConsoleActionExecutor(BaseConsoleLoggerActionExecutor logActionExecutor)
        {
            _logActionExecutor = logActionExecutor;
        }

        public bool PerformsWriteOperations => false;

        public void StartExecutionAction(OfficeAppType currentAppType)
        {
            _logActionExecutor.StartExecutionAction(currentAppType);
            _logActionExecutor.Log(">>>" + string.Format(Properties.Resources.InteropRepair_GenerateScript_StartMessage_Template, currentAppType) + $" <<<{Environment.NewLine}");
        }

        public void EndExecutionAction(OfficeAppType currentAppType)
        {
            // With zero counted steps the no-action message replaces the count message.
            if (_logActionExecutor.NumberOfPerformedOperations == 0)
            {
                _logActionExecutor.Log(Properties.Resources.ExcelInteropRepair_WriteExecutionPlanToConsole_NoActions);
                return;
            }

            _logActionExecutor.Log($"{Environment.NewLine}>>> " + string.Format(Properties.Resources.ExcelInteropRepair_WriteExecutionPlanToConsole_ActionsPerformed, _logActionExecutor.NumberOfPerformedOperations) + "<<<");
        }

        public void DeleteSubTreeAction(IRegistryKey registryKey, string keyToDelete, bool throwOnMissingKey = false)
        {
            _logActionExecutor.DeleteSubTreeAction(registryKey, keyToDelete, throwOnMissingKey);
        }

        public IRegistryKey CreateKeyAction(IRegistryKey registryKey, string keyName)
        {
            return _logActionExecutor.CreateKeyAction(registryKey, keyName);
        }

        public void SetValueAction(IRegistryKey registryKey, string keyName, string value)
        {
            _logActionExecutor.SetValueAction(registryKey, keyName, value);
        }
    }
}
