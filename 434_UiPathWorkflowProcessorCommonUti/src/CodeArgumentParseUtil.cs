using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Studio.CodedWorkflow.Shared.Interfaces;
using UiPath.Studio.CodedWorkflow.Shared.Models;

namespace UiPath.WorkflowProcessor.Common.Utils
{
    /// <summary>
    /// Reads a coded workflow's entry-point arguments once the semantic type provider has added its type
    /// information to the entry point.
    /// </summary>
    public static class CodeArgumentParseUtil
    {
        /// <summary>Read and parse errors of the file propagate, as in <see cref="CodeSourceParseUtil.GetArgumentsFromCodeDocument"/>.</summary>
        public static async Task<IEnumerable<WorkflowArgumentInfo>> GetArgumentsFromCodeDocumentWithSemanticInfo(string codeDocumentPath,
            ISemanticTypeProvider semanticTypeProvider)
        {
            var entryPoint = CodeSourceParseUtil.ParseEntryPointFromFile(codeDocumentPath);
            if (semanticTypeProvider != null)
            {
                await semanticTypeProvider.AddSemanticInfo(new ICodedWorkflowWithEntryPoint[] { entryPoint });
            }

            return CodeSourceParseUtil.GetArguments(entryPoint).Select(a => a.SerializableInfo).ToList();
        }
    }
}
