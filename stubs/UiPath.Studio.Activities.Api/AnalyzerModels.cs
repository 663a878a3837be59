// Stand-in for the activities API's workflow analyzer models: the parsed workflow that the studio
// hands to analyzers (activities, arguments, variables, expressions, the project). The studio's
// parser fills them; only what the parts read is here.
using System.Collections.Generic;

namespace UiPath.Studio.Analyzer.Models
{
    public enum ArgumentDirection
    {
        In,
        Out,
        InOut
    }

    /// <summary>An element of a parsed workflow, known by its id, with the element that holds it.</summary>
    public interface IWorkflowElement
    {
        string Id { get; }

        IWorkflowElement ImmediateParent { get; }
    }

    /// <summary>An element that holds expressions, and the elements below it that hold more.</summary>
    public interface IExpressionContainer : IWorkflowElement
    {
        IEnumerable<IExpressionModel> GetExpressions();

        IEnumerable<IExpressionContainer> GetChildExpressionContainers();
    }

    public interface IActivityModel : IExpressionContainer
    {
        /// <summary>The activity's assembly-qualified type name.</summary>
        string Type { get; }

        IReadOnlyCollection<IActivityModel> Children { get; }

        IReadOnlyCollection<IVariableModel> Variables { get; }

        IReadOnlyCollection<IVariableModel> DelegateArguments { get; }

        IReadOnlyCollection<IArgumentModel> Arguments { get; }
    }

    /// <summary>A node of a flowchart.</summary>
    public interface IFlowNodeModel : IExpressionContainer
    {
    }

    /// <summary>A state of a state machine.</summary>
    public interface IStateModel : IExpressionContainer
    {
        IReadOnlyCollection<IVariableModel> Variables { get; }
    }

    public interface IExpressionModel
    {
        string DefaultValue { get; }

        string DefinedExpression { get; }
    }

    public interface IVariableModel
    {
        string DisplayName { get; }

        /// <summary>The assembly-qualified type name.</summary>
        string Type { get; }
    }

    public interface IArgumentModel : IVariableModel, IExpressionModel
    {
        ArgumentDirection Direction { get; }

        bool HasLiteralExpression { get; }
    }

    public interface IProjectSummary
    {
        /// <summary>"VisualBasic" or "CSharp".</summary>
        string ExpressionLanguage { get; }
    }

    public interface IWorkflowModel
    {
        IActivityModel Root { get; }

        IReadOnlyCollection<IArgumentModel> Arguments { get; }

        IReadOnlyCollection<string> ImportedNamespaces { get; }

        IProjectSummary Project { get; }
    }

    /// <summary>A code source file of the project (a coded workflow).</summary>
    public interface ICodeSourceFileModel
    {
        string SourceCode { get; }
    }
}
