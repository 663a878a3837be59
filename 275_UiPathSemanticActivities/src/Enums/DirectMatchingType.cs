/*
 * Ways to match directly: by position index or by key.
 */
namespace UiPath.Semantic.Activities.Enums;

internal enum DirectMatchingType
{
    ByIndex,
    ByKey
}
