/*
 * Backs the extract-as-library dialog with toggles that depend on each other. Turning off
 * publishing while workflow alteration is on also clears alteration, execution templates and
 * deletion. Turning off alteration clears deletion. On OK, the current toggles are copied into an
 * options record that callers read after the dialog closes.
 */
using UiPath.Studio.Analyzer;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Entities;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Models;
using UiPath.Studio.Plugin.Workflow.Shell.LocalizationResources;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.ViewModels;

internal class ExtractAsLibraryViewModel : DialogViewModelBase, IExtractAsLibraryViewModel
{
    /// <summary>
    /// Every toggle starts on except ReplacingMode, which keeps its enum default. hasGlobalVars
    /// only controls whether the unsupported-variables notice is shown.
    /// </summary>
    public ExtractAsLibraryViewModel(
        ICommandFactory commandFactory,
        bool includeTestCases,
        bool hasGlobalVars)
        : base(commandFactory)
    {
        IncludeTestCases = includeTestCases;
        PublishAndInstall = true;
        AlterWorkflows = true;
        DeleteReplacedWorkflows = true;
        SetExecutionTemplates = true;
        ShowGlobalVariablesNotSupported = hasGlobalVars;
    }

    public bool IncludeTestCases
    {
        get => _includeTestCases;
        set => SetIfChanged(value, ref _includeTestCases, nameof(IncludeTestCases));
    }

    public bool PublishAndInstall
    {
        get => _publishAndInstall;
        set => SetIfChanged(value, ref _publishAndInstall, () =>
        {
            // The cascade checks AlterWorkflows, so if alteration is already off,
            // SetExecutionTemplates and DeleteReplacedWorkflows keep their current values.
            if (!value && AlterWorkflows)
            {
                AlterWorkflows = false;
                SetExecutionTemplates = false;
                DeleteReplacedWorkflows = false;
            }
        }, nameof(PublishAndInstall));
    }

    public bool AlterWorkflows
    {
        get => _alterWorkflows;
        set => SetIfChanged(value, ref _alterWorkflows, () =>
        {
            // Turning alteration back on does not restore DeleteReplacedWorkflows; the user must
            // check it again.
            if (!value)
            {
                DeleteReplacedWorkflows = false;
            }
        }, nameof(AlterWorkflows));
    }

    public bool DeleteReplacedWorkflows
    {
        get => _deleteReplacedWorkflows;
        set => SetIfChanged(value, ref _deleteReplacedWorkflows, nameof(DeleteReplacedWorkflows));
    }

    public bool SetExecutionTemplates
    {
        get => _setExecutionTemplates;
        set => SetIfChanged(value, ref _setExecutionTemplates, nameof(SetExecutionTemplates));
    }

    public ExtractAsLibraryReplacingMode ReplacingMode
    {
        get => _mode;
        set => SetIfChanged(value, ref _mode, nameof(ReplacingMode));
    }

    /// <summary>
    /// This stays null until the OK command runs.
    /// </summary>
    public ExtractAsLibraryOptions ExtractOptions { get; internal set; }

    public bool ShowGlobalVariablesNotSupported { get; }

    protected override void OkCommand_Execute(object parameter)
    {
        // The snapshot is built before calling the base handler, so it is already set when that
        // handler runs.
        ExtractOptions = new ExtractAsLibraryOptions
        {
            IncludeTestCases = IncludeTestCases,
            PublishAndInstall = PublishAndInstall,
            AlterWorkflows = AlterWorkflows,
            ReplacingMode = ReplacingMode,
            DeleteReplacedWorkflows = DeleteReplacedWorkflows,
            SetExecutionTemplates = SetExecutionTemplates
        };
        base.OkCommand_Execute(parameter);
    }

    /// <summary>
    /// The delegate takes the constructor's two flags but not the command factory.
    /// </summary>
    internal delegate IExtractAsLibraryViewModel Factory(bool includeTestCases, bool hasGlobalVars);

    private bool _includeTestCases;
    private bool _publishAndInstall;
    private bool _alterWorkflows;
    private ExtractAsLibraryReplacingMode _mode;
    private bool _setExecutionTemplates;
    private bool _deleteReplacedWorkflows;
}
