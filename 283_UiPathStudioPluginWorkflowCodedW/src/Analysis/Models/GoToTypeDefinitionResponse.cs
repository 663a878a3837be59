/*
 * Carries the list of definitions returned for a go-to-type-definition query.
 */
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    internal class GoToTypeDefinitionResponse
    {

        public Definition[] Definitions { get; set; }
    }
}
