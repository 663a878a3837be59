/*
 * Result of /removemetadatareference: a success flag and an optional error message.
 */
namespace UiPath.Studio.CodedWorkflows.Analyzer.Responses;

public class RemoveMetadataReferenceResponse
{
    public bool Success { get; set; }
    public string ErrorMessage { get; set; }
}
