/*
 * Third step of the rollback. Its ExecuteAsync does no work and returns "ok" at once, so the
 * orchestration moves straight on to the success callback.
 */
using System;
using System.Threading.Tasks;
using DurableTask.Core;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Partition.Move.Sql.Interface;
using UiPath.Platform.Partition.Move.Workflow.Utils;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.Rollback;

public class RollbackOnDestinationServiceSpecificActivity : TaskActivity<BaseArgs, string>
{
    protected override string Execute(TaskContext context, BaseArgs input)
    {
        throw new NotImplementedException();
    }

    protected override async Task<string> ExecuteAsync(TaskContext context, BaseArgs input)
    {
        return "ok";
    }
}
