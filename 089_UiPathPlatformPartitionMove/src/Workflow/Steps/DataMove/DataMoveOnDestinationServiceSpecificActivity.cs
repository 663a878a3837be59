/*
 * Completes at once with "ok" and does no work, so in the data-move orchestration control passes
 * straight from the copy to the success callback.
 */
using DurableTask.Core;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.DataMove;

public class DataMoveOnDestinationServiceSpecificActivity : TaskActivity<DataMoveOnDestinationArgs, string>
{
    protected override string Execute(TaskContext context, DataMoveOnDestinationArgs input)
    {
        throw new NotImplementedException();
    }

    protected override Task<string> ExecuteAsync(TaskContext context, DataMoveOnDestinationArgs input)
    {
        return Task.FromResult("ok");
    }
}
