using System.Linq;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Utilities;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;
using Xunit;

namespace Enterprise.Tests.P283
{
    /// <summary>The code generation parser: the assistant's reply narrowed to the code that goes into the edited method.</summary>
    public class CodeGenerationParserTests
    {
        private static Task<CodeGenerationChanges> Parse(string reply, string targetClass = null, string targetMethod = null) =>
            new CodeGenerationParser().ParseCodeChanges(new CodeGenerationParseRequestData
            {
                TargetObject = targetClass == null ? null : SyntaxFactory.ParseCompilationUnit(targetClass).Members.OfType<BaseTypeDeclarationSyntax>().Single(),
                TargetMethod = targetMethod == null ? null : (MethodDeclarationSyntax)SyntaxFactory.ParseMemberDeclaration(targetMethod),
                CodeGenerationResult = new CodeGenerationRawResult { Code = reply },
            });

        [Fact]
        public async Task The_body_of_the_target_method_of_the_target_class_is_taken_from_the_replys_code_blocks_and_the_rest_is_added_beside_it()
        {
            var reply = "Here it is:\n```csharp\nusing System.Linq;\nnamespace N\n{\n    public class Other { }\n    public class Robot\n    {\n        public void Execute(int a) { Log(a); }\n"
                + "        public void Execute() { Log(1); }\n        private int Helper() { return 2; }\n    }\n}\n```\nThat's all.";

            var changes = await Parse(reply, "public class Robot { }", "public void Execute() { }");

            Assert.Equal("Log(1);\n", changes.GeneratedCode);
            Assert.Equal(reply, changes.RawCode);
            Assert.Equal(new[] { "Other" }, changes.AdditionalClasses.Cast<BaseTypeDeclarationSyntax>().Select(c => c.Identifier.Text));
            Assert.Equal(new[] { "Execute(int a)", "Helper()" }, changes.AdditionalMembers.Cast<MethodDeclarationSyntax>().Select(m => m.Identifier.Text + m.ParameterList));
            Assert.Equal("using System.Linq;", changes.AdditionalUsingDirectives.Single().ToString());
        }

        [Fact]
        public async Task Bare_statements_with_no_target_become_a_method_and_a_missing_target_falls_back_to_the_first_of_its_kind()
        {
            var statements = await Parse("```csharp\nLog(1);\nLog(2);\n```");
            var method = (MethodDeclarationSyntax)SyntaxFactory.ParseMemberDeclaration(statements.GeneratedCode);
            Assert.Equal("YourMethod", method.Identifier.Text);
            Assert.Equal(new[] { "Log(1)", "Log(2)" }, method.Body.DescendantNodes().OfType<InvocationExpressionSyntax>().Select(i => i.ToString().Replace(" ", "")));

            var fallback = await Parse("public class Robot { public void Run() { Go(); } }", "public class Workflow { }", "public void Execute() { }");
            Assert.Equal("Go();\n", fallback.GeneratedCode);
            Assert.Empty(fallback.AdditionalMembers);
        }

        [Fact]
        public async Task A_reply_in_a_file_scoped_namespace_gives_the_body_of_the_target_method()
        {
            var changes = await Parse("```csharp\nnamespace N;\npublic class Robot\n{\n    public void Execute() { Log(1); }\n}\n```", "public class Robot { }", "public void Execute() { }");

            Assert.Equal("Log(1);\n", changes.GeneratedCode);
        }

        [Fact]
        public void Sorting_the_members_of_the_edited_class_keeps_its_constructors_events_and_nested_types()
        {
            var type = SyntaxFactory.ParseMemberDeclaration("class A { void M() { } public A() { } int f; event System.Action E; class B { } }");

            var sorted = (TypeDeclarationSyntax)type.SortMembers();

            Assert.Equal(new[] { "int f;", "void M() { }", "public A() { }", "event System.Action E;", "class B { }" }, sorted.Members.Select(m => m.ToString()));
        }
    }
}
