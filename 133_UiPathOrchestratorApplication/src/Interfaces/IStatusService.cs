/*
 * Declares a single status check that completes without returning a value.
 */
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Application.Interfaces
{
    public interface IStatusService
    {
        Task GetStatus();
    }
}
