extern alias P283;

using System.Collections.Generic;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using ActiproSoftware.Text.Languages.VB.Implementation;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;
using DesignTimeCodeBuilderService = P283::UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.DesignBuild.DesignTimeCodeBuilderService;

namespace Enterprise.Tests.P283
{
    /// <summary>The design-time build's cache: the project's code files with every body stubbed, and a hash of their declarations.</summary>
    public class DesignBuildTests
    {
        private const string A = "/project/A.cs";
        private const string Workflow = "/project/CodedWorkflow.cs";

        private static string Code(string body, string member = "") =>
            "namespace P { public class A { public int X => 1; public int Get(int a) { " + body + " } " + member + "} }";

        private static (MockFileSystem, VBProjectAssembly, DesignTimeCodeBuilderService) Create(params string[] files)
        {
            var fileSystem = new MockFileSystem(new Dictionary<string, MockFileData>
            {
                [A] = new MockFileData(Code("return a + 1;")),
                [Workflow] = new MockFileData("namespace P { public class CodedWorkflow { } }"),
            });
            var assembly = new VBProjectAssembly("P");
            foreach (var file in files)
            {
                assembly.SourceFiles.QueueFile(null, file);
            }

            var service = new DesignTimeCodeBuilderService(fileSystem);
            service.Initialize(assembly, LanguageVersion.CSharp8);
            return (fileSystem, assembly, service);
        }

        [Fact]
        public void The_design_build_gets_the_code_with_its_bodies_stubbed_and_a_hash_that_only_declarations_change()
        {
            var (fileSystem, _, service) = Create(A, Workflow);

            var (trees, hash) = service.GetSyntaxTrees();

            Assert.Equal(new[] { A, Workflow }, trees.Select(t => t.Path));
            var code = trees.First().SyntaxTree.ToString();
            Assert.Contains("public int X => throw new System.NotImplementedException()", code);
            Assert.Contains("public int Get(int a)", code);
            Assert.DoesNotContain("a + 1", code);

            fileSystem.File.WriteAllText(A, Code("return  a * 2;"));
            Assert.True(service.MarkDirty(A));
            Assert.Equal(hash, service.GetSyntaxTrees().Item2);

            fileSystem.File.WriteAllText(A, Code("return a;", "public void Run() { }"));
            Assert.Equal(hash, service.GetSyntaxTrees().Item2);
            Assert.True(service.MarkDirty(A));
            Assert.NotEqual(hash, service.GetSyntaxTrees().Item2);
        }

        [Fact]
        public void Abstract_and_bodiless_partial_methods_keep_their_declarations_in_the_design_build()
        {
            var (fileSystem, _, service) = Create(A, Workflow);
            fileSystem.File.WriteAllText(A, "namespace P { public abstract partial class A { public abstract int Get(int a); partial void Run(); } }");
            service.MarkDirty(A);

            var code = service.GetSyntaxTrees().Item1.First().SyntaxTree.ToString();

            Assert.Contains("public abstract int Get(int a);", code);
            Assert.Contains("partial void Run();", code);
            Assert.DoesNotContain("NotImplementedException", code);
        }

        [Fact]
        public void A_project_with_only_its_generated_workflow_file_has_no_design_build_and_a_file_added_later_joins_it()
        {
            var (_, assembly, service) = Create(Workflow);

            var (none, noHash) = service.GetSyntaxTrees();
            Assert.Null(none);
            Assert.Null(noHash);
            Assert.False(service.IsIncludedInCompilation(A));
            Assert.False(service.MarkDirty(A));

            assembly.SourceFiles.QueueFile(null, A);
            Assert.True(service.Add(A));
            var (trees, _) = service.GetSyntaxTrees();

            Assert.Equal(new[] { A, Workflow }, trees.Select(t => t.Path));
            Assert.False(trees.First().IsDirty);
            Assert.True(service.Remove(A));
            Assert.False(service.IsIncludedInCompilation(A));
        }
    }
}
