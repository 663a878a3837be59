using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Workflow.Shared.WorkflowAnalyzer
{
    /// <summary>
    /// Lets commands that share it run one at a time: while one runs, CanExecute is false and
    /// another Execute returns without running its action (with the result type's default).
    /// </summary>
    public class ExecuteCommandLock
    {
        private int _running;

        public bool CanExecute => Volatile.Read(ref _running) == 0;

        public async Task Execute(Func<Task> action)
        {
            await Execute(async () =>
            {
                await action();
                return true;
            });
        }

        public async Task<T> Execute<T>(Func<Task<T>> action)
        {
            if (Interlocked.CompareExchange(ref _running, 1, 0) != 0)
            {
                return default;
            }

            try
            {
                return await action();
            }
            finally
            {
                Volatile.Write(ref _running, 0);
            }
        }
    }
}
