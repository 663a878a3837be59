using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.CodedWorkflows.Shared.Models.Services.Interfaces
{
    /// <summary>The assemblies that coded workflows compile against besides the project's: the robot's API assemblies, loaded into the editor's syntax service.</summary>
    public interface ISyntaxAssembliesService
    {
        /// <summary>Loads the robot's API assemblies and returns their paths.</summary>
        Task<IEnumerable<string>> LoadAndReturnRobotApiDependencies();
    }
}
