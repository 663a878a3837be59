using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories
{
    /// <summary>
    /// Checks that the database answers; the task faults when it doesn't.
    /// </summary>
    public interface IStatusRepository
    {
        Task TestConnection();
    }
}
