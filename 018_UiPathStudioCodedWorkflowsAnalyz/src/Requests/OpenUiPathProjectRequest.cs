/*
 * Request body for /openuipathproject: a project name and assembly paths, answered with an
 * OpenUiPathProjectResponse.
 */
using OmniSharp;
using OmniSharp.Mef;
using UiPath.Studio.CodedWorkflows.Analyzer.Responses;

namespace UiPath.Studio.CodedWorkflows.Analyzer.Requests;

[OmniSharpEndpoint("/openuipathproject", typeof(OpenUiPathProjectRequest), typeof(OpenUiPathProjectResponse))]
public class OpenUiPathProjectRequest : IRequest
{
    public string ProjectName { get; set; }
    public string[] AssemblyPaths { get; set; }
}
