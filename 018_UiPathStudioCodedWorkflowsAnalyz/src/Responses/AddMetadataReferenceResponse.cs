/*
 * Result of /addmetadatareference: a success flag plus any collected error text.
 */
namespace UiPath.Studio.CodedWorkflows.Analyzer.Responses;

public class AddMetadataReferenceResponse
{
    public bool Success { get; set; }
    public string ErrorMessage { get; set; }
}
