namespace UiPath.Workflow.Operations.Models;

/// <summary>
/// A variable or argument to give a value to: its name and the expression of the value.
/// </summary>
public class VariableModel
{
    public string Name { get; set; }

    public string ExpressionText { get; set; }
}
