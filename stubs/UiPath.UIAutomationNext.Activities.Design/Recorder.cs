// Stand-in for the UI-automation designer library's recorder enums (see Design.cs): the validation outcome of an
// indicated node that part 400 checks before it copies from or pastes into it.
namespace UiPath.UIAutomationNext.Activities.Design.Recorder.Enums
{
    /// <summary>Whether an indicated node may be used.</summary>
    public enum ValidateResultType
    {
        Allowed,
        TargetFound,
        Error
    }
}
