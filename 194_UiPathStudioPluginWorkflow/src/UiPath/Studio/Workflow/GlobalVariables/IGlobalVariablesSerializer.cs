using System.Collections.Generic;
using UiPath.Studio.Workflow.Shared.GlobalVariables;

namespace UiPath.Studio.Workflow.GlobalVariables
{
    /// <summary>
    /// Serializes the project's global variable definitions.
    /// </summary>
    public interface IGlobalVariablesSerializer
    {
        /// <summary>
        /// A reference that is the same for equal sets of definitions and differs otherwise; the
        /// assembly manager names the compiled variables' assembly after it.
        /// </summary>
        string GetUniqueSerializationReference(IEnumerable<GlobalVariableDefinition> variables);

        /// <summary>The project's global variables and constants (its .project/globalVariables.json); none without the file.</summary>
        IReadOnlyCollection<GlobalVariableDefinition> LoadGlobalVariables(string projectDirectory);
    }
}
