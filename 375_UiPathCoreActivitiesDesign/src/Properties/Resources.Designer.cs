using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;

namespace UiPath.Core.Activities.Design.Properties
{
    /// <summary>The designers' own resources: the image file filter, the screenshots folder and the missing-image picture.</summary>
    internal static class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("UiPath.Core.Activities.Design.Properties.Resources", typeof(Resources).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string ImageFilter => ResourceManager.GetString("ImageFilter", Culture);

        /// <summary>The folder, under the project's folder, that holds the activities' screenshots by hash name.</summary>
        internal static string ImageFolder => ResourceManager.GetString("ImageFolder", Culture);

        internal static Bitmap no_image
        {
            get
            {
                using (var stream = new MemoryStream(Convert.FromBase64String(ResourceManager.GetString("no_image", Culture))))
                using (var image = System.Drawing.Image.FromStream(stream))
                {
                    return new Bitmap(image);
                }
            }
        }
    }
}
