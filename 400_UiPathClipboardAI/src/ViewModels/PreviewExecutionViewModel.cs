/*
 * Drives a preview window that steps through the execution groups held by IExecutionManager. The
 * constructor subscribes to manager and schema events. Those events are relayed as property-change
 * notifications for the current step, the total step count and the schema's source elements, and
 * they re-evaluate the step commands. Next and previous moves run asynchronously under an
 * IsLoading flag, and starting a move cancels the token of any move still pending. On close, the
 * view model unsubscribes and reports to the manager whether the user chose to continue.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Shared.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.Services;

namespace UiPath.ClipboardAI.ViewModels;

internal class PreviewExecutionViewModel : BaseWindowViewModel
{
    private readonly IExecutionManager _executionManager;
    private readonly ISchemaProvider _schemaProvider;
    private readonly Command _nextExecutionStepCommand;
    private readonly Command _previousExecutionStepCommand;
    private CancellationTokenSource _refreshCancellationTokenSource;
    private bool _isLoading;
    /// <summary>
    /// Stays false unless ContinueExecutionCommand runs, so Escape, Cancel or any other close
    /// reports not continuing.
    /// </summary>
    private bool _continueExecution;

#pragma warning disable CA1812
    /// <summary>
    /// Parameterless constructor that resolves all three dependencies through ServiceResolver.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public PreviewExecutionViewModel() : this(
        ServiceResolver.Get<IWizardManager>(),
        ServiceResolver.Get<IExecutionManager>(),
        ServiceResolver.Get<ISchemaProvider>())
    {
    }
#pragma warning restore CA1812

    public PreviewExecutionViewModel(IWizardManager wizardManager, IExecutionManager executionManager, ISchemaProvider schemaProvider) : base(wizardManager)
    {
        _schemaProvider = schemaProvider;
        _executionManager = executionManager;

        // Subscribed here and released only in OnClosed, so the handlers stay attached until the
        // window closes.
        Connect();

        // The flag is set before Close so that OnClosed reports true to the manager.
        ContinueExecutionCommand = new Command(() =>
        {
            _continueExecution = true;
            Close();
        });

        CancelExecutionCommand = new Command(Close);
        // Moves are not awaited. CanExecute asks the manager directly, so the buttons update only
        // when RaiseCanExecuteChanged is called from the event handlers.
        _nextExecutionStepCommand = new Command(() => GoToNextExecutionStep().DoNotAwait(), () => _executionManager.CanMoveExecutionToNextRow);
        _previousExecutionStepCommand = new Command(() => GoToPreviousExecutionStep().DoNotAwait(), () => _executionManager.CanMoveExecutionToPreviousRow);

        // Read once, so SchemaMatching is fixed for the life of the view model, while Elements is
        // re-projected from it on each read.
        SchemaMatching = _executionManager.GetPreviewSchemaMatching();
    }

    public bool IsLoading
    {
        get => _isLoading;
        private set => SetIfChanged(value, ref _isLoading);
    }

    public ICommand ContinueExecutionCommand { get; }

    public ICommand CancelExecutionCommand { get; }

    public ICommand NextExecutionStepCommand => _nextExecutionStepCommand;

    public ICommand PreviousExecutionStepCommand => _previousExecutionStepCommand;

    /// <summary>
    /// The manager's index is zero-based, so index 0 is displayed as step 1.
    /// </summary>
    public int CurrentExecutionStep => _executionManager.CurrentExecutionGroupIndex + 1;

    public int TotalExecutionSteps => _executionManager.ExecutionGroupsCount;

    public string CurrentExecutionStepDisplayName => GetCurrentExecutionStepDisplayName();

    public SchemaMatching SchemaMatching { get; }

    /// <summary>
    /// Builds a new array from the current mappings on every read, so raising PropertyChanged for
    /// Elements makes the view read fresh values.
    /// </summary>
    public ISchemaElement[] Elements => SchemaMatching.Mappings.Select(e => e.SourceElement).ToArray();

    /// <summary>
    /// Returns true only for Escape, which cancels, and Enter, which continues. Any other key
    /// returns false and nothing runs.
    /// </summary>
    public bool HandleKey(Key key)
    {
        if (key == Key.Escape)
        {
            CancelExecutionCommand.Execute(null);

            return true;
        }
        else if (key == Key.Enter)
        {
            ContinueExecutionCommand.Execute(null);

            return true;
        }

        return false;
    }

    protected override void OnClosed()
    {
        base.OnClosed();

        Disconnect();
        // The result is reported after unsubscribing, so manager events raised while handling it
        // no longer reach this view model.
        _executionManager.SetPreviewExecutionResult(_continueExecution);
    }

    private void Connect()
    {
        _schemaProvider.SourceSchemaChanged += OnSourceSchemaChanged;
        _executionManager.CurrentExecutionStepChanged += OnExecutionManagerCurrentExecutionStepChanged;
        _executionManager.TotalExecutionStepsChanged += OnExecutionManagerTotalExecutionStepsChanged;
    }

    private void Disconnect()
    {
        _schemaProvider.SourceSchemaChanged -= OnSourceSchemaChanged;
        _executionManager.CurrentExecutionStepChanged -= OnExecutionManagerCurrentExecutionStepChanged;
        _executionManager.TotalExecutionStepsChanged -= OnExecutionManagerTotalExecutionStepsChanged;
    }

    private string GetCurrentExecutionStepDisplayName()
    {
        // An asterisk marks a step the manager reports as executed; for example, step 3 already
        // run shows "3*". IsExecuted receives the zero-based index.
        var result = $"{CurrentExecutionStep}";

        if (_executionManager.IsExecuted(CurrentExecutionStep - 1))
        {
            result += "*";
        }

        return result;
    }

    private void OnCurrentExecutionStepChanged()
    {
        _nextExecutionStepCommand.RaiseCanExecuteChanged();
        _previousExecutionStepCommand.RaiseCanExecuteChanged();
        OnPropertyChanged(nameof(CurrentExecutionStepDisplayName));
    }

    private void OnExecutionManagerCurrentExecutionStepChanged(object sender, EventArgs e)
    {
        OnPropertyChanged(nameof(CurrentExecutionStep));
        OnCurrentExecutionStepChanged();
    }

    /// <summary>
    /// Only Next is re-evaluated here, because a new total can change whether a later row exists.
    /// </summary>
    private void OnExecutionManagerTotalExecutionStepsChanged(object sender, EventArgs e)
    {
        OnPropertyChanged(nameof(TotalExecutionSteps));
        _nextExecutionStepCommand.RaiseCanExecuteChanged();
    }

    private void OnSourceSchemaChanged(object sender, EventArgs e) => OnPropertyChanged(nameof(Elements));

    /// <summary>
    /// The finally block clears IsLoading even when a newer move cancels this one. A cancelled
    /// move's TaskCanceledException is swallowed, so Elements is not refreshed for it.
    /// </summary>
    private async Task GoToNextExecutionStep()
    {
        try
        {
            IsLoading = true;
            var cancellationToken = ResetRefreshCancellationToken();
            await _executionManager.MoveExecutionToNextRowAsync(cancellationToken);
            OnPropertyChanged(nameof(Elements));
        }
        catch (TaskCanceledException)
        {
        }
        finally
        {
            IsLoading = false;
        }
    }

    private async Task GoToPreviousExecutionStep()
    {
        try
        {
            IsLoading = true;
            var cancellationToken = ResetRefreshCancellationToken();
            await _executionManager.MoveExecutionToPreviousRowAsync(cancellationToken);
            OnPropertyChanged(nameof(Elements));
        }
        catch (TaskCanceledException)
        {
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Cancels and disposes the previous source before making a new one, so only the latest move
    /// holds a live token. Clicking Next twice quickly cancels the first move.
    /// </summary>
    private CancellationToken ResetRefreshCancellationToken()
    {
        _refreshCancellationTokenSource?.Cancel();
        _refreshCancellationTokenSource?.Dispose();
        _refreshCancellationTokenSource = new CancellationTokenSource();

        return _refreshCancellationTokenSource.Token;
    }
}
