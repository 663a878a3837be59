/*
 * Plain data record pairing a chart name with its slide identifier.
 */
namespace UiPath.Presentations.PresentationFile.OpenXml.Models
{
    internal class OpenXmlChart
    {
        public int SlideId { get; set; }

        public string ChartName { get; set; }
    }
}
