namespace UiPath.Workflow.Operations.Handling
{
    /// <summary>
    /// The operations on a workflow's text expressions.
    /// </summary>
    public interface ITextExpressionClassMethods
    {
    }
}
