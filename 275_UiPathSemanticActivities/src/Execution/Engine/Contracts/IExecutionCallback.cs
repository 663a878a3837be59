using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Execution.Engine.Contracts;

/// <summary>
/// Defines a callback that is called when various events are triggered by the execution. 
/// </summary>
internal interface IExecutionCallback
{
    /// <summary>
    /// Called when the current execution blocked status changes. 
    /// An execution is considered blocked when it requires user input to continue executing (such as english values, def modification, etc.)
    /// </summary>
    /// <param name="blockReason">Why the execution is blocked now; None once it is no longer blocked.</param>
    void NotifyExecutionBlocked(BlockReason blockReason);

    /// <summary>
    /// Called when the current execution recovering status changes.
    /// An execution is considered recovering when it is executing after pressing the Recover button.
    /// </summary>
    /// <param name="isRecovering">True if the execution is currently recovering, false if otherwise.</param>
    void NotifyRecovery(bool isRecovering);

    /// <summary>
    /// Called while the execution looks for fields that appear on the target only after others are filled.
    /// </summary>
    void NotifyLookForDynamicFields(bool isLookingFor);

    /// <summary>
    /// Called when the last fields are done and the execution finishes its work on the target.
    /// </summary>
    void NotifyWrappingUp();

    /// <summary>
    /// Matches the source schema to the destination schema that the execution has reached.
    /// </summary>
    Task<SchemaMatching> MatchAsync(Schema sourceSchema, Schema destinationSchema, CancellationToken token);

    /// <summary>
    /// Pauses the execution and notifies the listeners of the pause reason.
    /// </summary>
    /// <param name="reason">The reason that the execution is currently paused.</param>
    void Pause(PauseReason reason);

    /// <summary>
    /// Completes once the execution is no longer paused.
    /// </summary>
    Task WaitForPauseAsync();

    /// <summary>
    /// Returns the elements of the row that the request selects.
    /// </summary>
    Task<SchemaMatchingElement[]> GetRowAsync(GetRowRequest request, CancellationToken token);

    /// <summary>
    /// Returns the elements of the row currently being executed.
    /// </summary>
    Task<SchemaMatchingElement[]> GetCurrentRowAsync(GetRowRequest request, CancellationToken token);

    /// <summary>
    /// Counts rows across the given column definitions.
    /// </summary>
    int GetRowCount(SchemaColumnDefinition[] definitions);

    /// <summary>
    /// Renders the schema matching as a string.
    /// </summary>
    Task<string> GetStringRepresentationAsync(SchemaMatching schemaMatching, CancellationToken token);
}
