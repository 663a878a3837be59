/*
 * Casts a public handle to the internal interface, throwing InvalidCastException for
 * implementations that lack it.
 */
namespace UiPath.Presentations.Activities
{
    internal static class PresentationQuickHandleExtensions
    {
        internal static IPresentationQuickHandleInternal AsInternal(this IPresentationQuickHandle instance)
        {
            return (IPresentationQuickHandleInternal)instance;
        }
    }
}
