/*
 * Selects whether key events are handled on key down or on key up.
 */
namespace UiPath.Shared.Activities.Design
{
    internal enum KeyHandlingMode
    {
        Down,
        Up
    }
}
