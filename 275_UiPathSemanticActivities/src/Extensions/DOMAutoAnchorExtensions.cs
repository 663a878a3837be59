/*
 * Splits auto-anchors into strong ones, which have a non-null Anchor, and weak ones, which exist
 * but have none; a null auto-anchor is neither.
 */
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class DOMAutoAnchorExtensions
    {
        public static bool IsStrongAnchor(this DOMAutoAnchor anchor) => anchor?.Anchor != null;

        public static bool IsWeakAnchor(this DOMAutoAnchor anchor) => anchor != null && !anchor.IsStrongAnchor();
    }
}
