/*
 * Kinds of autopilot hint: none, a string value, or an expression.
 */
namespace System.Activities.ViewModels.Interfaces;

public enum AutopilotHintKind
{
    None,
    StringValue,
    Expression
}
