/*
 * Extends the VB assignment expression with a second workflow, so one assignment carries the
 * workflow of its right-hand side besides the workflow given to the base constructor.
 */
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using Microsoft.Z3;

namespace UiPath.TestCaseGenerator.Models.Expressions
{
    public class MultiWorkflowVBAssignmentExpression : VBAssignmentExpression
    {
        public SmtWorkflow  RightWorkflow { get; set; }
        /// <summary>
        /// All arguments except workflowRight go unchanged to the base constructor.
        /// </summary>
        public MultiWorkflowVBAssignmentExpression(ExpressionSyntax expressionSyntax, Expr expr, SmtWorkflow workflow, SmtWorkflow workflowRight, string assignedVariableName, bool assignedVariableUsedInAssignment) : base(expressionSyntax, expr, workflow, assignedVariableName, assignedVariableUsedInAssignment)
        {
            RightWorkflow = workflowRight;
        }
    }
}
