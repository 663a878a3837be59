/*
 * Central wizard contract. It exposes wizard state, selection status and capability flags with
 * change events, plus async steps for indicating, detecting the source, matching, executing,
 * exporting and fixing in the mapper. Cancellation comes in three forms: source detection,
 * indicate, and the current operation. It also handles command line input and opens help,
 * settings, logs and the mapper.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.CommandLine;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IWizardManager
    {
        event EventHandler SelectionStatusChanged;

        event EventHandler StateChanged;

        event EventHandler EnableShowHighlightsChanged;

        event EventHandler IsIndicatingSourceChanged;

        event EventHandler CanExportChanged;

        event EventHandler<MessageEventArgs> ClassificationFailed;

        event EventHandler<MessageEventArgs> CopyCompleted;

        event EventHandler ExecutionDone;

        event EventHandler CanExecuteFixInMapperChanged;

        WizardState State { get; }

        SelectionStatus SelectionStatus { get; }

        bool CanOpenHelp { get; }

        /// <summary>
        /// Both highlight flags are settable, but a change event exists only for
        /// EnableShowHighlights.
        /// </summary>
        bool EnableHighlights { get; set; }

        bool EnableShowHighlights { get; set; }

        bool CanExport { get; }

        bool CanExecuteFixInMapper { get; }

        bool IsExportSupported { get; }

        bool IsIndicatingSource { get; }

        bool IsBusy { get; }

        bool IsIndicating { get; }

        /// <summary>
        /// parameter is optional and is null when omitted.
        /// </summary>
        void OpenHelp(string parameter = null);

        void ShowSettingsWindow(int settingsTab = 0);

        void OpenLogs();

        void CopyCurrentSessionInfo();

        Task ExportAsync();

        Task<IIndicateOperation> IndicateAsync(IndicateRequest request);

        /// <summary>
        /// This returns a full matching result, whereas DetectSourceAsync returns only a bool.
        /// </summary>
        Task<SchemaMatchingResult> DetectSourceAndMatchAsync(DetectionContext context, DetectionOptions options);

        Task<SchemaMatchingExecutionResult> ExecuteAsync(SchemaMatching matching);

        Task<bool> DetectSourceAsync(DetectionContext context, DetectionOptions options);

        void CancelSourceDetectionOperation();

        Task CancelIndicateAsync();

        void CancelCurrentOperation();

        Task CloseManualSchemaDetectionAsync(DetectionTypeData detectionType);

        void HandleCommandLine(ICommandLineDataProvider commandLine);

        Task FixInMapper();

        void OpenMapper();

        Task ChangeSourceRangeAsync(FilePageRange filePageRange);
    }
}
