using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.Desktop.WebProject
{
    /// <summary>
    /// What the SAP integration plug-in registers with the project service: the JSON schema of the
    /// project's entry-point workflows, uploaded with a web project.
    /// </summary>
    public interface ISapIntegrationShellEndpoint
    {
        /// <param name="projectDirectory">The project's folder.</param>
        /// <param name="entryPointPaths">The entry points' workflow paths, relative to the folder.</param>
        Task<string> GenerateSchemaJson(string projectDirectory, List<string> entryPointPaths);
    }
}
