/*
 * How a date group is detected: by options, by labels, or not at all.
 */
namespace UiPath.Semantic.Activities.Enums;

internal enum DateTimeGroupDetectionType
{
    None,
    Options,
    Labels
}
