/*
 * The four sides where a control can be placed: left, top, right, bottom.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.Themes.Apollo.Enums
{
    [ExcludeFromCodeCoverage]
    internal enum ControlPlacement
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
