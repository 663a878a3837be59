/*
 * Marks whether an InArgument value is set as given or escaped first.
 */
namespace UiPath.Shared.Activities.Design.Extensions
{
    internal enum SetInArgumentOptions
    {
        None,
        EscapeValue,
    }
}
