/*
 * Two ways to combine boolean values: And or Or.
 */
namespace UiPath.Shared.Activities.Design.Converters
{
    internal enum BoolOperator
    {
        And,
        Or
    }
}
