using System;
using System.Windows;
using System.Windows.Media;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Shared.MVVM.Services
{
    /// <summary>
    /// The icons by resource key: those of the dictionaries added here (a plug-in's icons) first, then the
    /// application's resources (the theme's icons). A key that names no icon of the asked kind gives null.
    /// </summary>
    public sealed class ResourceIconsService : IResourceIconsService
    {
        private readonly ResourceDictionary _icons = new ResourceDictionary();

        public void AddResourceUri(Uri uri)
        {
            _icons.MergedDictionaries.Add(new ResourceDictionary { Source = uri });
        }

        public DrawingBrush GetBrushFromKey(string key) => Find(key) as DrawingBrush;

        public DrawingImage GetDrawingImageFromKey(string key) => Find(key) as DrawingImage;

        private object Find(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            // The indexer searches the merged dictionaries too; the application's lookup includes its own.
            return _icons[key] ?? Application.Current?.TryFindResource(key);
        }
    }
}
