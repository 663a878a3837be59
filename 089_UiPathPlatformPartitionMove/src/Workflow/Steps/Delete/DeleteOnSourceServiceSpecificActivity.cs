/*
 * Returns "ok" immediately without doing any work, so the delete orchestration moves from the
 * cleanup straight to marking the state.
 */
using DurableTask.Core;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.Delete;

public class DeleteOnSourceServiceSpecificActivity : TaskActivity<BaseArgs, string>
{
    protected override string Execute(TaskContext context, BaseArgs input)
    {
        throw new NotImplementedException();
    }

    protected override Task<string> ExecuteAsync(TaskContext context, BaseArgs input)
    {
        return Task.FromResult("ok");
    }
}
