/*
 * Picks a highlight color for an element from its type and state flags. FromTypeAndState first
 * drops Faded and IdleSelected. It then colors Default, Hover or Selected states by type and any
 * other combination by state priority. Example: Target with Selected|Faded gives Target; any type
 * with Hover|Invalid gives Invalid.
 */
using System.Drawing;
using UiPath.Shared.Recorder.Design.ViewModels.Contracts;
using UiPath.Shared.Recorder.Enums;

namespace UiPath.Shared.Recorder.Design
{
    internal static class SelectionElementColors
    {
        public static readonly Color Default = Color.FromArgb(255, 0, 103, 223);
        /// <summary>
        /// Same value as Default, so anchors and untyped elements look alike.
        /// </summary>
        public static readonly Color Anchor = Color.FromArgb(255, 0, 103, 223);
        public static readonly Color Target = Color.FromArgb(255, 3, 138, 8);
        /// <summary>
        /// Three-argument FromArgb, so alpha is implicitly 255.
        /// </summary>
        public static readonly Color Duplicate = Color.FromArgb(250, 173, 20);
        public static readonly Color Invalid = Color.FromArgb(255, 245, 34, 45);
        public static readonly Color ReadOnly = Color.FromArgb(255, 70, 70, 70);
        public static readonly Color Warning = Color.FromArgb(255, 127, 66);

        public static Color FromTypeAndState(ElementType type, ElementState state)
        {
            state &= ~(ElementState.Faded | ElementState.IdleSelected);

            if (state == ElementState.Default || state == ElementState.Hover || state == ElementState.Selected)
            {
                return FromType(type);
            }

            return FromState(state);
        }

        /// <summary>
        /// Priority is ReadOnly, then Duplicate, then Invalid; Duplicate|Invalid gives Duplicate,
        /// and unmatched flags give Default.
        /// </summary>
        public static Color FromState(ElementState state)
        {
            if (state.HasFlag(ElementState.ReadOnly))
            {
                return ReadOnly;
            }

            if (state.HasFlag(ElementState.Duplicate))
            {
                return Duplicate;
            }

            if (state.HasFlag(ElementState.Invalid))
            {
                return Invalid;
            }

            return Default;
        }

        private static Color FromType(ElementType type)
        {
            switch (type)
            {
                case ElementType.Anchor:
                    return Anchor;
                case ElementType.Target:
                // Containers share the target color.
                case ElementType.Container:
                    return Target;
                default:
                    return Default;
            }
        }
    }
}
