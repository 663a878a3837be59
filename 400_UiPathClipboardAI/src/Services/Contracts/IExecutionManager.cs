/*
 * Runs matched schema executions and reports their progress through a state, a group count and a
 * current group index, pause and block reasons, and events raised when the current step, the total
 * steps or the state change. Callers can pause, resume, preview, move between rows and continue a
 * multi-row execution.
 */
using UiPath.ClipboardAI.Enums;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Contracts;
internal interface IExecutionManager
{
    event EventHandler? CurrentExecutionStepChanged;

    event EventHandler? TotalExecutionStepsChanged;

    event EventHandler? StateChanged;

    ExecutionState State { get; }

    int ExecutionGroupsCount { get; }

    int CurrentExecutionGroupIndex { get; }

    bool CanMoveExecutionToNextRow { get; }

    bool CanMoveExecutionToPreviousRow { get; }

    PauseReason PauseReason { get; }

    BlockReason BlockReason { get; }

    bool CanShowMultiRowExecutionDone { get; }

    bool IsExecuted(int rowNumber);

    void Resume();

    void Pause(PauseReason reason);

    bool CanPauseOrResume();

    SchemaMatching? GetPreviewSchemaMatching();

    void SetPreviewExecutionResult(bool continueExecution);

    Task MoveExecutionToNextRowAsync(CancellationToken token);

    Task MoveExecutionToPreviousRowAsync(CancellationToken token);

    Task<ExecuteResult> ExecuteAsync(ExecuteRequest request, CancellationToken token);

    void ContinueMultiRowExecution(SchemaMatching matching);
}
