using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.DataBaseServer.Shared.Interfaces
{
    /// <summary>
    /// Runs an action while the studio holds the database alone (no other of its users opens it
    /// meanwhile), and gives the action's result.
    /// </summary>
    public interface IExclusiveDatabaseAccessExecutor
    {
        Task<T> ExecuteWithExclusiveDatabaseAccess<T>(Func<Task<T>> action, CancellationToken cancellationToken);
    }
}
