/*
 * Registers /goToDefinitionV2 using the standard OmniSharp go-to-definition request shape, adding
 * no fields.
 */
using OmniSharp.Mef;
using OmniSharp.Models.V2.GotoDefinition;
using UiPath.Studio.CodedWorkflows.Analyzer.Responses;

namespace UiPath.Studio.CodedWorkflows.Analyzer.Requests;

[OmniSharpEndpoint("/goToDefinitionV2", typeof(GoToDefinitionRequestV2), typeof(GoToDefinitionResponseV2))]
public class GoToDefinitionRequestV2 : GotoDefinitionRequest
{
}
