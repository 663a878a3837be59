using UiPath.Platform.ObjectLibrary;

namespace UiPath.Shared.ObjectLibrary
{
    internal static class ObjectResolver
    {
        /// <summary>
        /// The library entry that the reference points to; null for no reference, an empty one, or one
        /// that the loaded library doesn't hold.
        /// </summary>
        public static object Resolve(IObjectReference reference) =>
            !string.IsNullOrEmpty(reference?.Reference) && Platform.ObjectLibrary.ObjectLibrary.TryGet(reference.Reference, out var entry) ? entry : null;
    }
}
