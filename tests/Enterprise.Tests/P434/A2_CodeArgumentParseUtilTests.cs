using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.CodedWorkflow.Shared.Interfaces;
using UiPath.Studio.CodedWorkflow.Shared.Models;
using UiPath.WorkflowProcessor.Common.Utils;
using Xunit;

namespace Enterprise.Tests.P434
{
    /// <summary>
    /// The project process reads a coded workflow's arguments after the designer's semantic type provider has seen
    /// the workflow's entry point.
    /// </summary>
    public class A2_CodeArgumentParseUtilTests
    {
        [Fact]
        public async Task The_semantic_provider_sees_the_entry_point_before_the_arguments_are_read()
        {
            var path = Path.Combine(Path.GetTempPath(), $"p434_{Guid.NewGuid():N}.cs");
            File.WriteAllText(path, "namespace Billing { class Pay : CodedWorkflow { [Workflow] public decimal Execute(string invoice, ref int tries) => 0; } }");
            var provider = new RecordingProvider();
            try
            {
                var args = (await CodeArgumentParseUtil.GetArgumentsFromCodeDocumentWithSemanticInfo(path, provider)).ToList();

                var entryPoint = Assert.Single(provider.Seen);
                Assert.Equal((path, "Pay", "Billing", "Execute"), (entryPoint.FilePath, entryPoint.ClassName, entryPoint.ClassNamespace, entryPoint.MethodName));
                Assert.Equal(new[] { "invoice", "result", "tries" }, args.Select(a => a.Name));
                Assert.Equal(typeof(decimal).AssemblyQualifiedName, args[1].Type);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async Task Without_a_provider_the_arguments_are_read_from_the_source_alone_and_a_missing_file_fails()
        {
            var path = Path.Combine(Path.GetTempPath(), $"p434_{Guid.NewGuid():N}.cs");
            File.WriteAllText(path, "class W { [Workflow] public void Execute(int[] values) { } }");
            try
            {
                Assert.Equal("values", Assert.Single(await CodeArgumentParseUtil.GetArgumentsFromCodeDocumentWithSemanticInfo(path, null)).Name);
            }
            finally
            {
                File.Delete(path);
            }

            await Assert.ThrowsAnyAsync<IOException>(() => CodeArgumentParseUtil.GetArgumentsFromCodeDocumentWithSemanticInfo(path, new RecordingProvider()));
        }

        private sealed class RecordingProvider : ISemanticTypeProvider
        {
            public List<ICodedWorkflowWithEntryPoint> Seen { get; } = new List<ICodedWorkflowWithEntryPoint>();

            public Task AddSemanticInfo(ICodedWorkflowWithEntryPoint[] arrayOfEntrypoints, SemanticModelContext modelContext = null)
            {
                Seen.AddRange(arrayOfEntrypoints);
                return Task.CompletedTask;
            }
        }
    }
}
