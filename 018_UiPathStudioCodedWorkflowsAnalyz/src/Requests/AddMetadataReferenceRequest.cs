/*
 * Request body for /addmetadatareference: the project name and assembly paths, answered with an
 * AddMetadataReferenceResponse.
 */
using OmniSharp;
using OmniSharp.Mef;
using UiPath.Studio.CodedWorkflows.Analyzer.Responses;

namespace UiPath.Studio.CodedWorkflows.Analyzer.Requests;

[OmniSharpEndpoint("/addmetadatareference", typeof(AddMetadataReferenceRequest), typeof(AddMetadataReferenceResponse))]
public class AddMetadataReferenceRequest : IRequest
{
    public string ProjectName { get; set; }
    public string[] AssemblyPaths { get; set; }
}
