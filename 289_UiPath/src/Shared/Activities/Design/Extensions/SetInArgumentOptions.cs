/*
 * Options for setting an InArgument: None, or EscapeValue to escape the given value.
 */
namespace UiPath.Shared.Activities.Design.Extensions
{
    internal enum SetInArgumentOptions
    {
        None = 0,

        EscapeValue = 1
    }
}
