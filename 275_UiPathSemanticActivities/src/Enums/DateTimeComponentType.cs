/*
 * Date parts a component may stand for; None is the zero default.
 */
namespace UiPath.Semantic.Activities.Enums;

internal enum DateTimeComponentType
{
    None,
    Year,
    Month,
    Day
}
