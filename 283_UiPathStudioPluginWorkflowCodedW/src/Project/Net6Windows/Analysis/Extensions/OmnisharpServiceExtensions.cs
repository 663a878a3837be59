/*
 * Wraps an IOmnisharpService in typed, awaitable calls, one per server route, so callers choose an
 * operation by method name instead of by path string. Each method passes its single argument
 * unchanged to SendRequest, along with a route. The route is either a literal path such as
 * "/codecheck" or a constant from OmnisharpEndpoints.V2, and the method awaits the result. The
 * generic type argument decides what type the reply is read as, and several methods share one
 * response type. No state is kept and nothing is caught, so any exception from SendRequest reaches
 * whoever called the wrapper.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models.V2;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Protocol;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using GetCodeActionsResponse = UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models.V2.GetCodeActionsResponse;
using RunCodeActionResponse = UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models.V2.RunCodeActionResponse;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis.Extensions;

/// <summary>
/// Coverage tools skip this class, since its methods hold no branching of their own and only route
/// calls.
/// </summary>
[ExcludeFromCodeCoverage]

internal static class OmnisharpServiceExtensions
{

    /// <summary>
    /// Takes the base Request rather than a specialized request type and reads the reply as a
    /// QuickFixResponse, the same type FindImplementations returns.
    /// </summary>
    public static async Task<QuickFixResponse> CodeCheck(this IOmnisharpService service, Request request)
    {
        return await service.SendRequest<QuickFixResponse>("/codecheck", request);
    }

    /// <summary>
    /// Uses a constant route rather than a literal, so changing this path means editing
    /// OmnisharpEndpoints, not this method.
    /// </summary>
    public static async Task<BlockStructureResponse> BlockStructure(this IOmnisharpService service, BlockStructureRequest request)
    {
        return await service.SendRequest<BlockStructureResponse>(OmnisharpEndpoints.V2.BlockStructure, request);
    }

    public static async Task<CodeStructureResponse> CodeStructure(this IOmnisharpService service, CodeStructureRequest request)
    {
        return await service.SendRequest<CodeStructureResponse>(OmnisharpEndpoints.V2.CodeStructure, request);
    }

    public static async Task<DiscoverTestsResponse> DiscoverTests(this IOmnisharpService service, DiscoverTestsRequest request)
    {
        return await service.SendRequest<DiscoverTestsResponse>(OmnisharpEndpoints.V2.DiscoverTests, request);
    }

    /// <summary>
    /// Sends the whole array as one request body and reads no reply, so the task only completes or
    /// fails.
    /// </summary>
    public static async Task FilesChanged(this IOmnisharpService service, Request[] requests)
    {
        await service.SendRequest("/filesChanged", requests);
    }

    public static async Task<QuickFixResponse> FindImplementations(this IOmnisharpService service, FindImplementationsRequest request)
    {
        return await service.SendRequest<QuickFixResponse>("/findimplementations", request);
    }

    public static async Task<FindSymbolsResponse> FindSymbols(this IOmnisharpService service, FindSymbolsRequest request)
    {
        return await service.SendRequest<FindSymbolsResponse>("/findsymbols", request);
    }

    /// <summary>
    /// RunFixAll and GetFixAll use separate routes and response types; nothing here ties one call
    /// to the other.
    /// </summary>
    public static async Task<RunFixAllActionResponse> RunFixAll(this IOmnisharpService service, RunFixAllRequest request)
    {
        return await service.SendRequest<RunFixAllActionResponse>("/runfixall", request);
    }

    public static async Task<GetFixAllResponse> GetFixAll(this IOmnisharpService service, GetFixAllRequest request)
    {
        return await service.SendRequest<GetFixAllResponse>("/getfixall", request);
    }

    /// <summary>
    /// Returns FindSymbolsResponse, the same type as FindSymbols, so only the route and request
    /// type tell the two calls apart.
    /// </summary>
    public static async Task<FindSymbolsResponse> FindUsages(this IOmnisharpService service, FindUsagesRequest request)
    {
        return await service.SendRequest<FindSymbolsResponse>("/findusages", request);
    }

    /// <summary>
    /// Both format methods return FormatRangeResponse; the keystroke variant differs only in its
    /// request type and route.
    /// </summary>
    public static async Task<FormatRangeResponse> FormatAfterKeystroke(this IOmnisharpService service, FormatAfterKeystrokeRequest request)
    {
        return await service.SendRequest<FormatRangeResponse>("/formatAfterKeystroke", request);
    }

    public static async Task<FormatRangeResponse> FormatRange(this IOmnisharpService service, FormatRangeRequest request)
    {
        return await service.SendRequest<FormatRangeResponse>("/formatRange", request);
    }
    /// <summary>
    /// GetCodeActionsResponse here is the V2 alias from the top of the file, sent to the V2
    /// code-actions constant.
    /// </summary>
    public static async Task<GetCodeActionsResponse> GetCodeActions(this IOmnisharpService service, GetCodeActionsRequest request)
    {
        return await service.SendRequest<GetCodeActionsResponse>(OmnisharpEndpoints.V2.GetCodeActions,
                                                                 request);
    }

    /// <summary>
    /// GoToDefinition and GoToDefinitionV2 return the same type. The first goes to the route held
    /// in OmnisharpEndpoints.V2, and the second goes to the literal "/goToDefinitionV2".
    /// </summary>
    public static async Task<GoToDefinitionResponse> GoToDefinition(this IOmnisharpService service, GoToDefinitionRequest request)
    {
        return await service.SendRequest<GoToDefinitionResponse>(OmnisharpEndpoints.V2.GotoDefinition, request);
    }
    public static async Task<GoToDefinitionResponse> GoToDefinitionV2(this IOmnisharpService service, GoToDefinitionRequest request)
    {
        return await service.SendRequest<GoToDefinitionResponse>("/goToDefinitionV2", request);
    }

    public static async Task<GoToTypeDefinitionResponse> GoToTypeDefinition(this IOmnisharpService service, GoToTypeDefinitionRequest request)
    {
        return await service.SendRequest<GoToTypeDefinitionResponse>("/gototypedefinition", request);
    }

    public static async Task<SourceGeneratedFileResponse> GetSourceGeneratedFile(this IOmnisharpService service, SourceGeneratedFileRequest request)
    {
        return await service.SendRequest<SourceGeneratedFileResponse>("/sourcegeneratedfile", request);
    }

    /// <summary>
    /// Takes an UpdateSourceGeneratedFileRequest, unlike the plain SourceGeneratedFileRequest used
    /// by the neighbouring source-generated calls.
    /// </summary>
    public static async Task<UpdateSourceGeneratedFileResponse> GetUpdatedSourceGeneratedFile(this IOmnisharpService service, UpdateSourceGeneratedFileRequest request)
    {
        return await service.SendRequest<UpdateSourceGeneratedFileResponse>("/updatesourcegeneratedfile", request);
    }

    /// <summary>
    /// Reuses the request type of GetSourceGeneratedFile but awaits the non-generic SendRequest, so
    /// no reply is read.
    /// </summary>
    public static async Task SourceGeneratedFileClosed(this IOmnisharpService service, SourceGeneratedFileRequest request)
    {
        await service.SendRequest("/sourcegeneratedfileclosed", request);
    }

    public static async Task<RenameResponse> Rename(this IOmnisharpService service, RenameRequest request)
    {
        return await service.SendRequest<RenameResponse>("/rename", request);
    }

    /// <summary>
    /// Sends a plain Request to "/project" for one project's information, while the method below
    /// asks "/projects" for the whole workspace.
    /// </summary>
    public static async Task<ProjectInformationResponse> RequestProjectInformation(this IOmnisharpService service, Request request)
    {
        return await service.SendRequest<ProjectInformationResponse>("/project", request);
    }

    /// <summary>
    /// Passes null as the body because the call takes no parameters, so this extension needs only
    /// the service.
    /// </summary>
    public static async Task<WorkspaceInformationResponse> RequestWorkspaceInformation(this IOmnisharpService service)
    {
        return await service.SendRequest<WorkspaceInformationResponse>("/projects", null);
    }

    /// <summary>
    /// RunCodeActionResponse is the V2 alias, keeping the run step on the same model set as
    /// GetCodeActions.
    /// </summary>
    public static async Task<RunCodeActionResponse> RunCodeAction(this IOmnisharpService service, RunCodeActionRequest request)
    {
        return await service.SendRequest<RunCodeActionResponse>(
            OmnisharpEndpoints.V2.RunCodeAction, request);
    }

    /// <summary>
    /// Like CodeCheck, takes a base Request, and the reply type is SignatureHelp itself rather than
    /// a response wrapper.
    /// </summary>
    public static async Task<SignatureHelp> SignatureHelp(this IOmnisharpService service, Request request)
    {
        return await service.SendRequest<SignatureHelp>("/signatureHelp", request);
    }

    public static async Task<TypeLookupResponse> TypeLookup(this IOmnisharpService service, TypeLookupRequest request)
    {
        return await service.SendRequest<TypeLookupResponse>("/typelookup", request);
    }

    /// <summary>
    /// Reads the reply as a bare bool rather than a response object; what true or false means is
    /// decided by the server.
    /// </summary>
    public static async Task<bool> UpdateBuffer(this IOmnisharpService service, UpdateBufferRequest request)
    {
        return await service.SendRequest<bool>("/updatebuffer", request);
    }

    public static async Task<MetadataResponse> GetMetadata(this IOmnisharpService service, MetadataRequest request)
    {
        return await service.SendRequest<MetadataResponse>("/metadata", request);
    }

    public static async Task<ReAnalyzeReponse> ReAnalyze(this IOmnisharpService service, ReAnalyzeRequest request)
    {
        return await service.SendRequest<ReAnalyzeReponse>("/reanalyze", request);
    }


    /// <summary>
    /// The test calls from here to DebugTestStop all use V2 constant routes rather than literal
    /// paths.
    /// </summary>
    public static async Task<GetTestStartInfoResponse> GetTestStartInfo(this IOmnisharpService service, GetTestStartInfoRequest request)
    {
        return await service.SendRequest<GetTestStartInfoResponse>(OmnisharpEndpoints.V2.GetTestStartInfo, request);
    }

    /// <summary>
    /// RunTest, RunTestsInClass and RunTestsInContext share RunTestResponse and differ only in
    /// request type and route.
    /// </summary>
    public static async Task<RunTestResponse> RunTest(this IOmnisharpService service, RunTestRequest request)
    {
        return await service.SendRequest<RunTestResponse>(OmnisharpEndpoints.V2.RunTest, request);
    }

    public static async Task<RunTestResponse> RunTestsInClass(this IOmnisharpService service, RunTestsInClassRequest request)
    {
        return await service.SendRequest<RunTestResponse>(OmnisharpEndpoints.V2.RunAllTestsInClass, request);
    }

    public static async Task<RunTestResponse> RunTestsInContext(this IOmnisharpService service, RunTestsInContextRequest request)
    {
        return await service.SendRequest<RunTestResponse>(OmnisharpEndpoints.V2.RunTestsInContext, request);
    }

    /// <summary>
    /// The start-info calls for a single test, for a class and for a context all return
    /// DebugTestGetStartInfoResponse.
    /// </summary>
    public static async Task<DebugTestGetStartInfoResponse> DebugTestGetStartInfo(this IOmnisharpService service, DebugTestGetStartInfoRequest request)
    {
        return await service.SendRequest<DebugTestGetStartInfoResponse>
            (OmnisharpEndpoints.V2.DebugTestGetStartInfo, request);
    }

    public static async Task<DebugTestGetStartInfoResponse> DebugTestClassGetStartInfo(this IOmnisharpService service, DebugTestClassGetStartInfoRequest request)
    {
        return await service.SendRequest<DebugTestGetStartInfoResponse>
            (OmnisharpEndpoints.V2.DebugTestsInClassGetStartInfo, request);
    }

    public static async Task<DebugTestGetStartInfoResponse> DebugTestsInContextGetStartInfo(this IOmnisharpService service, DebugTestsInContextGetStartInfoRequest request)
    {
        return await service.SendRequest<DebugTestGetStartInfoResponse>
            (OmnisharpEndpoints.V2.DebugTestsInContextGetStartInfo, request);
    }

    /// <summary>
    /// Launch and stop each have their own request type, response type and V2 route.
    /// </summary>
    public static async Task<DebugTestLaunchResponse> DebugTestLaunch(this IOmnisharpService omnisharpService, DebugTestLaunchRequest request)
    {
        return await omnisharpService.SendRequest<DebugTestLaunchResponse>
            (OmnisharpEndpoints.V2.DebugTestLaunch, request);
    }

    public static async Task<DebugTestStopResponse> DebugTestStop(this IOmnisharpService omnisharpService, DebugTestStopRequest request)
    {
        return await omnisharpService.SendRequest<DebugTestStopResponse>
            (OmnisharpEndpoints.V2.DebugTestStop, request);
    }

    /// <summary>
    /// Semantic highlights go through the V2 Highlight constant and return a
    /// SemanticHighlightResponse.
    /// </summary>
    public static async Task<SemanticHighlightResponse> GetSemanticHighlights(
        this IOmnisharpService omnisharpService,
        SemanticHighlightRequest request)
    {
        return await omnisharpService.SendRequest<SemanticHighlightResponse>(
            OmnisharpEndpoints.V2.Highlight, request);
    }

    /// <summary>
    /// Named CreateWorkspace, but the route is "/openuipathproject" and the request and reply are
    /// the OpenUiPathProject models. Trace it on the server by that route, not by the method name.
    /// </summary>
    public static async Task<OpenUiPathProjectResponse> CreateWorkspace(this IOmnisharpService omnisharpService, OpenUiPathProjectRequest request)
    {
        return await omnisharpService.SendRequest<OpenUiPathProjectResponse>("/openuipathproject", request);
    }

    /// <summary>
    /// Adding and removing a metadata reference use separate routes, each with its own request and
    /// response types.
    /// </summary>
    public static async Task<AddMetadataReferenceResponse> AddMetadataReference(this IOmnisharpService omnisharpService, AddMetadataReferenceRequest request)
    {
        return await omnisharpService.SendRequest<AddMetadataReferenceResponse>("/addmetadatareference", request);
    }

    public static async Task<RemoveMetadataReferenceResponse> RemoveMetadataReference(this IOmnisharpService omnisharpService,
        RemoveMetadataReferenceRequest request)
    {
        return await omnisharpService.SendRequest<RemoveMetadataReferenceResponse>("/removemetadatareference", request);
    }

    public static async Task<QuickInfoResponse> GetQuickInfo(this IOmnisharpService omnisharpService, QuickInfoRequest request)
    {
        return await omnisharpService.SendRequest<QuickInfoResponse>("/quickinfo", request);
    }

    /// <summary>
    /// Completion, its resolve step and its after-insert step all sit under the "/completion" path,
    /// and the latter two are sub-paths of it.
    /// </summary>
    public static async Task<CompletionResponse> GetCompletion(this IOmnisharpService omnisharpService, CompletionRequest request)
    {
        return await omnisharpService.SendRequest<CompletionResponse>("/completion", request);
    }

    public static async Task<CompletionResolveResponse> GetCompletionResolve(this IOmnisharpService omnisharpService,
        CompletionResolveRequest request)
    {
        return await omnisharpService.SendRequest<CompletionResolveResponse>("/completion/resolve", request);
    }

    /// <summary>
    /// Note the request type is CompletionAfterInsertionRequest while the response is
    /// CompletionAfterInsertResponse; both names must match their models exactly.
    /// </summary>
    public static async Task<CompletionAfterInsertResponse> GetCompletionAfterInsert(this IOmnisharpService omnisharpService, CompletionAfterInsertionRequest request)
    {
        return await omnisharpService.SendRequest<CompletionAfterInsertResponse>("/completion/afterInsert", request);
    }

    /// <summary>
    /// FileOpen and FileClose send a base Request and, like FilesChanged, await the non-generic
    /// SendRequest without reading a reply.
    /// </summary>
    public static async Task FileOpen(this IOmnisharpService omnisharpService, Request request)
    {
        await omnisharpService.SendRequest("/open", request);
    }

    public static async Task FileClose(this IOmnisharpService omnisharpService, Request request)
    {
        await omnisharpService.SendRequest("/close", request);
    }
    /// <summary>
    /// Returns an InlayHintResponse for the requested range, while the resolve call below returns a
    /// single hint.
    /// </summary>
    public static async Task<InlayHintResponse> GetInlayHints(this IOmnisharpService omnisharpService,
        InlayHintRequest request)
    {
        return await omnisharpService.SendRequest<InlayHintResponse>("/inlayHint", request);
    }

    /// <summary>
    /// Returns one InlayHint rather than a response wrapper; the request type is InlayHintResolve,
    /// and the receiver is named server rather than omnisharpService.
    /// </summary>
    public static async Task<InlayHint> ResolveInlayHints(this IOmnisharpService server,
        InlayHintResolve request)
    {
        return await server.SendRequest<InlayHint>("/inlayHint/resolve", request);
    }
}
