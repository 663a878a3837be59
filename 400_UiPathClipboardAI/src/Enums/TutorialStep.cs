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
    ExtractorsIntro = 18,

    // The tours' steps under the names that the tutorial manager and view read: the first tour runs from the
    // welcome to its finish, the mapper tour to its extractors step, the extractors tour to its intro.
    ExplainPlugin = Welcome,
    OpenClipboardAi = SelectSource,
    SeeToolbar = SelectSource,
    ExplainA6Advanced = Finish,
    Google = ShowMapper,
    OpenFormSchema = PasteInMapper,
    ExplainExtractorStudio = MapperExtractors,
    ExplainExtractorsDone = ExtractorsIntro
}
