/*
 * Visual Basic constant names for a line feed and a carriage return.
 */
namespace UiPath.Presentations.Activities.Design
{
    internal static class VbConstants
    {
        public const string NewLineEscaped = "vbLf";
        public const string CarriageReturnEscaped = "vbCr";
    }
}
