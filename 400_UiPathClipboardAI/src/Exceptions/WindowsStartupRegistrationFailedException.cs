/*
 * A message-less SemaException subtype: its single constructor hands the base an empty string, so
 * callers can tell it apart only by its type.
 */
using UiPath.Semantic.Activities.Exceptions;

namespace UiPath.ClipboardAI.Exceptions;

[Serializable]
internal class WindowsStartupRegistrationFailedException : SemaException
{
    public WindowsStartupRegistrationFailedException(): base(string.Empty) { }
}
