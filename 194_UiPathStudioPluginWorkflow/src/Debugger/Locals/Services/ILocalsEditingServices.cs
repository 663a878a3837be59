using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Common.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models;
using UiPath.Studio.Plugin.Workflow.Robot.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Locals.Services
{
    /// <summary>
    /// The place in the workflow whose locals the locals panel edits.
    /// </summary>
    public interface IWorkflowLocalsEditorService
    {
        void SetEditorContext(IDesignerContext designerContext);
    }

    /// <summary>
    /// The locals panel's content when it shows values that no run reported (a run waiting for the
    /// user to fill in its variables).
    /// </summary>
    public interface IProjectLocalsService
    {
        void SetCustomLocals(LocalsByCategory locals);

        void Clear();
    }

    /// <summary>
    /// Lets the user edit values in the locals panel; each committed value goes to the evaluator.
    /// </summary>
    public interface IProjectLocalsEditorService
    {
        void EnableEditing(ILocalsExpressionEvaluator evaluator);

        void DisableEditing();

        /// <summary>Commits the value being edited, if any, and closes the editor.</summary>
        Task CloseEditor();
    }

    /// <summary>
    /// Takes the expression that the user committed for a local.
    /// </summary>
    public interface ILocalsExpressionEvaluator
    {
        Task<ExpressionResult> TryCommitValueExpression(string target, string expression, CancellationToken ct);
    }
}
