/*
 * Presets the base converter's Equal result to Visible and NotEqual to Collapsed, so an element
 * shown as Collapsed takes no layout space.
 */
namespace UiPath.ClipboardAI.Converters
{
    /// <summary>
    /// Opinionated converter that returns <see cref="System.Windows.Visibility"/>.
    /// </summary>
    internal class EqualityToVisibilityConverter : UiPath.Shared.Activities.Design.Converters.EqualityToGenericConverter<System.Windows.Visibility>
    {
        public EqualityToVisibilityConverter()
        {
            Equal = System.Windows.Visibility.Visible;
            NotEqual = System.Windows.Visibility.Collapsed;
        }
    }
}
