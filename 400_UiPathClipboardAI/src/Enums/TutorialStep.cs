namespace UiPath.ClipboardAI.Enums;

/// <summary>
/// Values are set explicitly, so new steps need new numbers and existing ones should stay fixed.
/// </summary>
internal enum TutorialStep
{
    Welcome = 0,
    Examples = 1,
    SelectSource = 2,
    ClickCopyWindow = 3,
    SelectDestination = 4,
    ClickPaste = 5,
    ShowMapper = 6,
    PasteInMapper = 7,
    DoPaste = 8,
    CloseSource = 9,
    CloseDestination = 10,
    Finish = 11,
    Skip = 12,
    MapperIntro = 13,
    MapperSource = 14,
    MapperQuery = 15,
    MapperQueryU = 16,
    MapperExtractors = 17,
    ExtractorsIntro = 18
}
