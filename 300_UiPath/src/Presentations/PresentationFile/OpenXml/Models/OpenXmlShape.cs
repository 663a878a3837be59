/*
 * Plain data record for a shape: slide identifier, name and text.
 */
namespace UiPath.Presentations.PresentationFile.OpenXml.Models
{
    internal class OpenXmlShape
    {
        public int SlideId { get; set; }

        public string ShapeName { get; set; }

        public string Text { get; set; }
    }
}
