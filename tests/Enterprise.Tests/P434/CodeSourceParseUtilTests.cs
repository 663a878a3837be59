using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using UiPath.WorkflowProcessor.Common.Preprocessing;
using UiPath.WorkflowProcessor.Common.Utils;
using Xunit;

namespace Enterprise.Tests.P434
{
    public class CodeSourceParseUtilTests
    {
        private const string Workflow = @"
using System;
using System.Collections.Generic;
namespace MyProject
{
    public class Process : CodedWorkflow
    {
        [Workflow]
        public (string Greeting, int Count) Execute(string name, int times = 3, ref List<Guid> seen)
        {
            return (name, times);
        }
    }
}";

        [Fact]
        public void GetSourceFileDefinitions_KeepsInputOrderAndMarksUnreadableFilesWithNullRoot()
        {
            var fileSystem = new MockFileSystem(new Dictionary<string, MockFileData>
            {
                [@"/p/A.cs"] = new MockFileData("class A { }"),
            });

            var result = CodeSourceParseUtil.GetSourceFileDefinitions(fileSystem, new[] { "/p/Missing.cs", "/p/A.cs" });

            Assert.Equal(new[] { "/p/Missing.cs", "/p/A.cs" }, result.Select(f => f.FilePath));
            Assert.Null(result[0].RootSyntaxNode);
            Assert.Contains("class A", result[1].RootSyntaxNode.ToFullString());
        }

        [Fact]
        public void IsCodeSourceFile_MatchesLowerCaseExtensionOnly()
        {
            Assert.True(CodeSourceParseUtil.IsCodeSourceFile("/p/Main.cs"));
            Assert.False(CodeSourceParseUtil.IsCodeSourceFile("/p/Main.CS"));
            Assert.False(CodeSourceParseUtil.IsCodeSourceFile("/p/Main.xaml"));
        }

        [Fact]
        public void GetArgumentsFromCodeDocument_ReadsInputsThenOutputsThenInOuts()
        {
            var path = Path.Combine(Path.GetTempPath(), $"p434_{Guid.NewGuid():N}.cs");
            File.WriteAllText(path, Workflow);
            try
            {
                var args = CodeSourceParseUtil.GetArgumentsFromCodeDocument(path).ToList();

                Assert.Equal(new[] { "name", "times", "Greeting", "Count", "seen" }, args.Select(a => a.SerializableInfo.Name));
                Assert.Equal(new[] { ArgumentDirection.In, ArgumentDirection.In, ArgumentDirection.Out, ArgumentDirection.Out, ArgumentDirection.InOut },
                    args.Select(a => a.SerializableInfo.Direction));
                Assert.All(args.Where(a => a.SerializableInfo.Direction != ArgumentDirection.Out), a => Assert.True(a.SerializableInfo.Required));
                Assert.False(args[0].SerializableInfo.HasDefault);
                Assert.True(args[1].SerializableInfo.HasDefault);
                Assert.Equal("3", args[1].SerializableInfo.DefaultValue);
                Assert.Equal(typeof(List<Guid>), args[4].Type);
                Assert.Equal(typeof(List<Guid>).AssemblyQualifiedName, args[4].SerializableInfo.Type);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void GetArgumentsFromCodeDocument_VoidEntryPointHasNoOutputs()
        {
            var path = Path.Combine(Path.GetTempPath(), $"p434_{Guid.NewGuid():N}.cs");
            File.WriteAllText(path, "class W { [Workflow] public void Execute(int[] values) { } }");
            try
            {
                var args = CodeSourceParseUtil.GetArgumentsFromCodeDocument(path).ToList();

                Assert.Equal(typeof(int[]), Assert.Single(args).Type);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ResolveType_UsesNamespacesForShortNamesAndBuildsGenericsAndNullables()
        {
            Assert.Equal(typeof(Dictionary<string, int?>), TypeResolver.ResolveType("Dictionary<string, int?>", new[] { "System.Collections.Generic" }));
            Assert.Equal(typeof(TimeSpan), TypeResolver.ResolveType("TimeSpan", new[] { "System" }));
            Assert.Equal(typeof(object), TypeResolver.ResolveType("NotDeclaredAnywhere", new[] { "System" }));
        }
    }
}
