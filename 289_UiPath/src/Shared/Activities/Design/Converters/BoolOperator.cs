/*
 * Enumerates how several boolean inputs are combined: with And or with Or.
 */
namespace UiPath.Shared.Activities.Design.Converters
{
    internal enum BoolOperator
    {
        And = 0,
        Or = 1,
    }
}
