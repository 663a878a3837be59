using UiPath.TestCaseGenerator.Models;

namespace UiPath.TestCaseGenerator.Interfaces
{
    public interface ISymbolicExpressionStore
    {
        /// <summary>
        /// The current version of a workflow's variable in the solver, or null when it has none;
        /// with createNewVersion a new version is made (an assignment) and returned.
        /// </summary>
        SmtSolverVariable GetSolverVariable(string variableName, SmtWorkflow workflow, bool createNewVersion);
    }
}
