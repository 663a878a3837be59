/*
 * Contract for checking asynchronously whether the robot is connected.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Orchestrator.Cloud.Services
{
    public interface ICloudOperationsService
    {
        Task<bool> IsCloudConnected();

    }
}
