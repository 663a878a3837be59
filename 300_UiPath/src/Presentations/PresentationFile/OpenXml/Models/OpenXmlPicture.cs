/*
 * Plain data record for a picture, audio or video item: slide identifier, name and media kind.
 */
namespace UiPath.Presentations.PresentationFile.OpenXml.Models
{
    internal class OpenXmlPicture
    {
        public int SlideId { get; set; }

        public string PictureName { get; set; }

        public OpenXmlPictureType PictureType { get; set; }
    }
}
