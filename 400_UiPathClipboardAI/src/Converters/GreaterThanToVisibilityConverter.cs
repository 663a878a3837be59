/*
 * Presets the base converter's True result to Visible and False to Collapsed, so a Collapsed
 * element takes no layout space.
 */
namespace UiPath.ClipboardAI.Converters
{
    /// <summary>
    /// Opinionated converter that returns <see cref="System.Windows.Visibility"/>.
    /// </summary>
    internal class GreaterThanToVisibilityConverter : GreaterThanToGenericConverter<System.Windows.Visibility>
    {
        public GreaterThanToVisibilityConverter()
        {
            True = System.Windows.Visibility.Visible;
            False = System.Windows.Visibility.Collapsed;
        }
    }
}
