/*
 * Contract for an asynchronous isolated run that takes run arguments and yields a binary-value
 * result.
 */
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.Tests.Common.Net6Windows.IsolationUtils
{
    public interface IIsolationRun
    {
        Task<BinaryValue> Run(IsolationRunArgs args);
    }
}
