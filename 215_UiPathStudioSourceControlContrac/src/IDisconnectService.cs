/*
 * Asynchronously disconnects source control from the repository rooted at the given path.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IDisconnectService
    {
        Task Disconnect(string repositoryRoot);
    }
}
