/*
 * IPC contract for pausing, acquiring under a handoff id for a borrower process, and releasing
 * database access.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Interop.Shared
{
    public interface IStudioLifecycleService
    {
        Task<bool> PauseDatabaseAccess();
        Task<bool> AcquireDatabaseAccess(string handoffId, int borrowerProcessId);
        Task<bool> ReleaseDatabaseAccess(string handoffId);
    }
}
