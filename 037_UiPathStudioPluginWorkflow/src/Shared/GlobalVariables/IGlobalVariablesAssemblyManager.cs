/*
 * Contract for getting an assembly that holds global variables, either by loading a file for a
 * project or by generating one from definitions in an expression language.
 */
using System.Collections.Generic;
using System.Reflection;
using UiPath.Project;
using UiPath.Studio.Workflow.Shared.GlobalVariables;

namespace UiPath.Studio.Plugin.Workflow.Shared.GlobalVariables
{
    public interface IGlobalVariablesAssemblyManager
    {
        Assembly LoadFromPath(string projectDirectory, string assemblyPath);
        Assembly GenerateCorrespondingAssembly(ExpressionLanguage language, string projectDirectory, IEnumerable<GlobalVariableDefinition> variables);
    }
}
