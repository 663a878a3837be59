using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.ProjectCleanup
{
    /// <summary>
    /// Cleans the given workflow files of the assembly references and imports that their
    /// expressions don't use.
    /// </summary>
    public interface ICleanupService
    {
        Task CleanupWorkflowsAsync(IEnumerable<string> workflows);
    }
}
