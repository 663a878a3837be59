/*
 * A serializable SemaException subtype with no message of its own: its only constructor passes an
 * empty string to the base.
 */
using UiPath.Semantic.Activities.Exceptions;

namespace UiPath.ClipboardAI.Exceptions;

[Serializable]
internal class ActiveWindowValidationException : SemaException
{
    public ActiveWindowValidationException() : base(string.Empty) { }
}
