/*
 * Contract for installing global variables into a project, either from a directory, language and
 * definitions or from project data, each install reporting success as a bool, and for reading back
 * the current assembly, types and definitions.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Studio.Workflow.Shared.GlobalVariables;

namespace UiPath.Studio.Plugin.Workflow.Shared.GlobalVariables
{
    public interface IGlobalVariablesInstallerProjectService
    {
        Task<bool> Install(string projectDirectory, ExpressionLanguage expressionLanguage, IEnumerable<GlobalVariableDefinition> variables);
        Task<bool> Install(ProjectWrapperData projectData);
        Assembly GetCurrentAssembly();
        Dictionary<string, System.Type> GetCurrentVariablesTypes();
        IReadOnlyCollection<GlobalVariableDefinition> GetCurrentGlobalVariables();
    }
}
