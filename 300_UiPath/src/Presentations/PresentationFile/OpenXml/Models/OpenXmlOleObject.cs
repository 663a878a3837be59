/*
 * Plain data record for an OLE object: its slide identifier, shape label and embedded-or-linked
 * kind.
 */
namespace UiPath.Presentations.PresentationFile.OpenXml.Models
{
    internal class OpenXmlOleObject
    {
        public int SlideId { get; set; }

        public string ShapeLabel { get; set; }

        public OpenXmlOleObjectType ObjectType { get; set; }
    }
}
