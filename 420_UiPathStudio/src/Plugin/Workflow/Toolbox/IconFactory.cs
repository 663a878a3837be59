/*
 * Builds a WPF DrawingImage from an SVG URL by downloading its bytes, parsing them with the
 * default SVG reader and tidying the root group. An empty URL, a failed download or a parse error
 * all give null, so callers must handle a missing icon.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.Utilities.Drawing;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    public static class IconFactory
    {
        public static async Task<DrawingImage> GetFromSvgUrl(string svgIconUrl)
        {
            try
            {
                if (string.IsNullOrEmpty(svgIconUrl))
                    return null;

                using (var client = new WebClient())
                {
                    using (var memoryStreamImage = new MemoryStream(await client.DownloadDataTaskAsync(svgIconUrl)))
                    {
                        return SvgToDrawingBrush.CleanUpRootGroup(SvgToDrawingBrush.DefaultReader.Read(memoryStreamImage));
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
