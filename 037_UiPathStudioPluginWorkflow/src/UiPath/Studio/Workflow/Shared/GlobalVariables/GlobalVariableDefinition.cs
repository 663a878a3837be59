namespace UiPath.Studio.Workflow.Shared.GlobalVariables
{
    /// <summary>
    /// A project-wide variable or constant: its name, type and initial expression. The compilers
    /// put variables in the GlobalVariables class and constants in GlobalConstants; a literal
    /// expression is converted from its text, any other is compiled as written.
    /// </summary>
    public class GlobalVariableDefinition
    {
        public string Name { get; set; }

        public string TypeFullyQualifiedName { get; set; }

        public string Expression { get; set; }

        public bool IsLiteral { get; set; }

        public bool Constant { get; set; }

        /// <summary>
        /// How an expression reaches the member that the compilers generate for it.
        /// </summary>
        public string AccessExpression => (Constant ? "GlobalConstants." : "GlobalVariables.") + Name;
    }
}
