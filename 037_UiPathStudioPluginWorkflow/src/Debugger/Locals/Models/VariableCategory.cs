namespace UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models
{
    /// <summary>
    /// Members have no explicit values, so reordering them changes their underlying integers.
    /// </summary>
    public enum VariableCategory{
        Exception,
        Argument,
        Variable,
        PreviousProperty,
        CurrentProperty,
        GlobalVariable,
        GlobalConstant,

        // The scopes that a locals query asks for (combined with |).
        Workflow,
        Activity,
        Arguments,
        All
    }
}
