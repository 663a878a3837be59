/*
 * Looks up a SolidColorBrush resource by key, using the base lookup unchanged.
 */
using System.Windows.Media;

namespace UiPath.Studio.Shared.Converters
{
    public class ResourceToSolidColorBrushConverter : ResourceConverterBase<SolidColorBrush>
    {
    }
}
