/*
 * Request body for /removemetadatareference carrying the project name and assembly paths, answered
 * with a RemoveMetadataReferenceResponse.
 */
using OmniSharp;
using OmniSharp.Mef;
using UiPath.Studio.CodedWorkflows.Analyzer.Responses;

namespace UiPath.Studio.CodedWorkflows.Analyzer.Requests;

[OmniSharpEndpoint("/removemetadatareference", typeof(RemoveMetadataReferenceRequest), typeof(RemoveMetadataReferenceResponse))]
public class RemoveMetadataReferenceRequest : IRequest
{
    public string ProjectName { get; set; }
    public string[] AssemblyPaths { get; set; }
}
