/*
 * Presets the base converter's Equal result to Visible and NotEqual to Hidden; Hidden, unlike
 * Disabled, does not limit content to the viewport.
 */
using System.Windows.Controls;

namespace UiPath.ClipboardAI.Converters
{
    /// <summary>
    /// Opinionated converter that returns <see cref="ScrollBarVisibility"/>.
    /// </summary>
    class EqualityToScrollBarVisibility : UiPath.Shared.Activities.Design.Converters.EqualityToGenericConverter<ScrollBarVisibility>
    {
        public EqualityToScrollBarVisibility()
        {
            Equal = ScrollBarVisibility.Visible;
            NotEqual = ScrollBarVisibility.Hidden;
        }
    }
}
