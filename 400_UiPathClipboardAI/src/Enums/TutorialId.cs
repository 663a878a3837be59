/*
 * Names the three tutorials: the first one, the mapper and the extractors.
 */
namespace UiPath.ClipboardAI.Enums;

internal enum TutorialId
{
    First,
    Mapper,
    Extractors,
}
