/*
 * Selects whether key handling reacts to key-down or to key-up.
 */
namespace UiPath.Shared.Activities.Design
{
    internal enum KeyHandlingMode
    {
        Down = 0,

        Up = 1,
    }
}
