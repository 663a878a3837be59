/*
 * Defers worker startup: the framework's Start call does nothing, and the base start logic runs
 * only when ExplicitStartAsync is called.
 */
using Abp.Threading.BackgroundWorkers;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.BackgroundWorkers;

public abstract class ExplicitBackgroundWorkerBase : BackgroundWorkerBase, IExplicitBackgroundWorker
{
    public override void Start()
    {
        // Intentionally left empty
    }

    public virtual Task ExplicitStartAsync()
    {
        base.Start();
        return Task.CompletedTask;
    }
}
