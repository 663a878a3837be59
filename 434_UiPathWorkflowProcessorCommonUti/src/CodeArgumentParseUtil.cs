using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis.CSharp;
using UiPath.Project;
using UiPath.Studio.CodedWorkflow.Shared.Interfaces;
using UiPath.Studio.CodedWorkflow.Shared.Models;
using UiPath.Studio.ProjectCompiler.Extensions;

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
            var entryPoint = CSharpSyntaxTree.ParseText(File.ReadAllText(codeDocumentPath)).GetRoot().ParseEntryPoint(codeDocumentPath);
            if (semanticTypeProvider != null)
            {
                await semanticTypeProvider.AddSemanticInfo(new ICodedWorkflowWithEntryPoint[] { entryPoint });
            }

            return CodeSourceParseUtil.GetArguments(entryPoint).Select(a => a.SerializableInfo).ToList();
        }
    }
}
