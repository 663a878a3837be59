/*
 * Downloaded file as a content stream with its MIME type and a length that may be unknown.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class OrchestratorFileDto
    {
        public Stream Content { get; set; }

        public string ContentType { get; set; }

        public long? ContentLength { get; set; }
    }
}
