/*
 * Wraps one page image as a bounded item whose rectangle starts at the origin and spans the image
 * size, exposing its Base64 data and a spoken name.
 */
using System.Drawing;
using UiPath.ClipboardAI.Properties;
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.ViewModels.CopiedData
{
    internal class BoundedImageViewModel : BoundedItemViewModel
    {
        private readonly ImageInfo _imageInfo;

        public BoundedImageViewModel(ImageInfo imageInfo)
            : base(new Rectangle(new Point(), imageInfo.Size))
        {
            _imageInfo = imageInfo;
        }

        public string ImageBase64 => _imageInfo.Base64;

        public override string ToString()
        {
            // The accessible text joins two localized resource strings with a single space.
            return $"{UiPath_ClipboardAI.CopiedDataImageAutomationName} {UiPath_ClipboardAI.ZoomActionForImageAutomationName}";
        }
    }
}
