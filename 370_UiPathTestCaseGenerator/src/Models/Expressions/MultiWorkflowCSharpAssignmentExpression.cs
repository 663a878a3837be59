/*
 * Extends the C# assignment expression with a second workflow: the base keeps the workflow passed
 * as workflow, and RightWorkflow holds the separate workflowRight passed alongside it.
 */
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.Z3;

namespace UiPath.TestCaseGenerator.Models.Expressions
{
    public class MultiWorkflowCSharpAssignmentExpression : CSharpAssignmentExpression
    {
        public SmtWorkflow RightWorkflow { get; set; }

        public MultiWorkflowCSharpAssignmentExpression(ExpressionSyntax expressionSyntax, Expr expr, SmtWorkflow workflow, SmtWorkflow workflowRight, string assignedVariableName, bool assignedVariableUsedInAssignment)
            : base(expressionSyntax, expr, workflow, assignedVariableName, assignedVariableUsedInAssignment)
        {
            RightWorkflow = workflowRight;
        }
    }
}
