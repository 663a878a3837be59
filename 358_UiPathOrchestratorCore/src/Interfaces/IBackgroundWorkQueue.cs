/*
 * Accepts work items as delegates that take a CancellationToken and return a Task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Interfaces
{
    public interface IBackgroundWorkQueue
    {
        void Add(Func<CancellationToken, Task> workItem);
    }
}
