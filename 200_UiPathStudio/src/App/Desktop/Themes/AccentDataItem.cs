using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace UiPath.Studio.App.Desktop.Themes
{
    /// <summary>
    /// A colour and the brush keys of a theme that take it.
    /// </summary>
    internal sealed class AccentDataItem
    {
        public AccentDataItem(Color color, ComponentResourceKey[] resourceKeys)
        {
            Color = color;
            ResourceKeys = resourceKeys;
        }

        public Color Color { get; }

        public IReadOnlyList<ComponentResourceKey> ResourceKeys { get; }
    }
}
