/*
 * Looks up a DrawingBrush resource by key and gives the binding a frozen DrawingImage of its
 * drawing. A missing brush becomes null.
 */
using System;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.Utilities.Drawing;

namespace UiPath.Studio.Shared.Converters
{
    public class ResourceToImageConverter : ResourceConverterBase<DrawingBrush>
    {
        public ResourceToImageConverter(Uri resourceUri) : base(resourceUri)
        {
        }
        
        public ResourceToImageConverter() : base()
        {
        }
        protected override object Map(DrawingBrush resource)
        {
            return resource.ToFrozenDrawingImage();
        }
    }
}
