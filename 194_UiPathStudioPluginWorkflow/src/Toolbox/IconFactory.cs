/*
 * Downloads an SVG from a URL and converts it into a WPF DrawingImage for toolbox icons.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.Utilities.Drawing;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    internal static class IconFactory
    {
        public static async Task<DrawingImage> GetFromSvgUrl(string svgIconUrl)
        {
            try
            {
                // An empty URL, a failed download or an unreadable SVG all return null instead of
                // throwing, so callers only need a null check.
                if (string.IsNullOrEmpty(svgIconUrl))
                {
                    return null;
                }
            
                using (WebClient client = new WebClient())
                {
                    var content = await client.DownloadDataTaskAsync(svgIconUrl);
                    using(var stream = new MemoryStream(content))
                    {
                        return SvgToDrawingBrush.CleanUpRootGroup(SvgToDrawingBrush.DefaultReader.Read(stream));
                    }
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
