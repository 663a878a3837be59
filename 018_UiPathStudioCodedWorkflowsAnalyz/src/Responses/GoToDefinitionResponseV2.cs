/*
 * Reuses OmniSharp's go-to-definition response shape unchanged for the V2 endpoint.
 */
using OmniSharp.Models.V2.GotoDefinition;

namespace UiPath.Studio.CodedWorkflows.Analyzer.Responses;

public record GoToDefinitionResponseV2 : GotoDefinitionResponse;
