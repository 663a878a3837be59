/*
 * Holds one slide layout's name as read from an Open XML slide master.
 */
namespace UiPath.Presentations.PresentationFile.OpenXml.Models
{
    internal class OpenXmlLayout
    {
        public string Name { get; set; }
    }
}
