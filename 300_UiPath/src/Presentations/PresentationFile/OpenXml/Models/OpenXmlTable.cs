/*
 * Records a table's drawing name and the slide index assigned to it by OpenXmlSlide.
 */
using DocumentFormat.OpenXml.Presentation;

namespace UiPath.Presentations.PresentationFile.OpenXml.Models
{
    public class OpenXmlTable
    {
        public int SlideId { get; set; }

        public string TableName { get; set; }
    }
}
