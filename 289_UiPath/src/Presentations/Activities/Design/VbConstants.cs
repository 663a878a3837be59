/*
 * Holds the Visual Basic constant names for line feed and carriage return as string constants.
 */
using System;

namespace UiPath.Presentations.Activities.Design
{
    internal static class VbConstants
    {
        public const String NewLineEscaped = "vbLf";
        public const String CarriageReturnEscaped = "vbCr";
    }
}
