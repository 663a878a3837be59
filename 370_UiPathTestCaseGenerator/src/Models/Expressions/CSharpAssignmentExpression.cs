using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.Z3;

namespace UiPath.TestCaseGenerator.Models.Expressions
{
    /// <summary>
    /// A C# assignment: its syntax, the solver term of the assigned value, the workflow of the
    /// assigned variable, and whether the variable also appears in the assigned value.
    /// </summary>
    public class CSharpAssignmentExpression
    {
        public CSharpAssignmentExpression(ExpressionSyntax expressionSyntax, Expr expr, SmtWorkflow workflow, string assignedVariableName, bool assignedVariableUsedInAssignment)
        {
            ExpressionSyntax = expressionSyntax;
            Expr = expr;
            Workflow = workflow;
            AssignedVariableName = assignedVariableName;
            AssignedVariableUsedInAssignment = assignedVariableUsedInAssignment;
        }

        public ExpressionSyntax ExpressionSyntax { get; }

        public Expr Expr { get; }

        public SmtWorkflow Workflow { get; }

        public string AssignedVariableName { get; }

        public bool AssignedVariableUsedInAssignment { get; }
    }
}
