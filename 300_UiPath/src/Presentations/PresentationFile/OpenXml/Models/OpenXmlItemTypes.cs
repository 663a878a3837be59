namespace UiPath.Presentations.PresentationFile.OpenXml.Models
{
    /// <summary>
    /// What a picture frame holds: an image, a video or a sound.
    /// </summary>
    internal enum OpenXmlPictureType
    {
        Picture,
        Video,
        Audio,
    }

    /// <summary>
    /// Whether an OLE object is embedded in the file or linked to another one.
    /// </summary>
    internal enum OpenXmlOleObjectType
    {
        Embed,
        Link,
        Embedded = Embed,
    }
}
