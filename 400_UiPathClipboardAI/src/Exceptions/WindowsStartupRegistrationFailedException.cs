using UiPath.Semantic.Activities.Exceptions;

namespace UiPath.ClipboardAI.Exceptions;

[Serializable]
public class WindowsStartupRegistrationFailedException : SemaException
{
    public WindowsStartupRegistrationFailedException(): base(string.Empty) { }
}
