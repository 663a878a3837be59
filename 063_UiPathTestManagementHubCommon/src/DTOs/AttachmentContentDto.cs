/*
 * Carries one attachment as a file name, a content type and its content as Base64 text.
 */
namespace UiPath.TestManagementHub.Common.DTOs
{
    public class AttachmentContentDto
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public string Base64 { get; set; }
    }
}
