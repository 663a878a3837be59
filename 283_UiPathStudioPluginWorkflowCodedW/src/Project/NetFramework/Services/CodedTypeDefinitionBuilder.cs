using System.Threading.Tasks;
using UiPath.Studio.CodedWorkflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetFramework.Services
{
    /// <summary>
    /// Every fluent step returns null, and Build completes with a null result. A chained call such as
    /// FromPath(p).WithInheritedMembers() therefore needs null checks between steps.
    /// </summary>
    public class CodedTypeDefinitionBuilder : ICodedTypeDefinitionBuilder
    {
        public ICodedTypeDefinitionBuilder WithInheritedMembers()
        {
            return null;
        }

        /// <summary>
        /// The default maxDepth of 2 is still part of the signature, even though it is unused here.
        /// </summary>
        public ICodedTypeDefinitionBuilder WithRelatedTypeDefinitions(int maxDepth = 2)
        {
            return null;
        }

        public ICodedTypeDefinitionBuilder FromPath(string path)
        {
            return null;
        }

        public ICodedTypeDefinitionBuilder FromType(string type)
        {
            return null;
        }

        public Task<string> Build()
        {
            return Task.FromResult<string>(null);
        }

        public ICodedTypeDefinitionBuilder IncludeAllTypes()
        {
            return null;
        }
    }
}
