/*
 * Tries to infer the type of an expression within a parent activity.
 */
namespace System.Activities.ViewModels.Interfaces;

internal interface IInternalExpressionTypeInference
{
    Type TryInferType(string expression, Activity parentActivity);
}
