using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Diagnostics;
using UiPath.Project;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.ExpressionCompiler;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Utilities;
using UiPath.Studio.Plugin.Workflow.CSharp.Utilities;
using Xunit;

namespace Enterprise.Tests.P186
{
    public class ExpressionCompilerTests
    {
        private static readonly string[] CoreAssemblies = { typeof(object).Assembly.FullName, typeof(Enumerable).Assembly.FullName };

        private static IVariableModel Variable(string name, Type type) => new ArgumentModel { Name = name, DisplayName = "Shown " + name, Type = type.AssemblyQualifiedName };

        private static IExpressionModel Expression(string text) => new ArgumentModel { DefinedExpression = text };

        private static string[] Errors(Compilation compilation) =>
            compilation.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => d.Id).ToArray();

        [Fact]
        public void CSharp_expressions_compile_against_their_variables_and_an_undeclared_name_is_an_error()
        {
            var compiler = ExpressionCompilerFactory.GetIExpressionCompiler("C#");
            var variables = new[] { Variable("count", typeof(int)), Variable("names", typeof(List<string>)), Variable("table", typeof(Dictionary<string, int[]>)) };

            Assert.Empty(Errors(compiler.Compile(new[] { "count + names.Count", "table[\"a\"].Length", "Path.Combine(names[0], \"x\")" }, new[] { "System.IO" }, CoreAssemblies, variables)));
            Assert.Equal(new[] { "CS0103" }, Errors(compiler.Compile(new[] { "missing + 1" }, Array.Empty<string>(), CoreAssemblies, variables)));
        }

        [Fact]
        public void VB_expressions_compile_with_the_imported_namespaces()
        {
            var compiler = ExpressionCompilerFactory.GetIExpressionCompiler(ExpressionLanguage.VisualBasic);
            var variables = new[] { Variable("folder", typeof(string)), Variable("values", typeof(List<int>)) };

            Assert.Empty(Errors(compiler.Compile(new[] { "Path.Combine(folder, \"a\")", "values.Count + 1" }, new[] { "System.IO" }, CoreAssemblies, variables)));
            Assert.Contains("BC30451", Errors(compiler.Compile(new[] { "Path.Combine(folder, \"a\")" }, Array.Empty<string>(), CoreAssemblies, variables)));
            Assert.Throws<NotImplementedException>(() => ExpressionCompilerFactory.GetIExpressionCompiler((ExpressionLanguage)7));
        }

        [Fact]
        public void Scopes_compile_as_methods_with_nested_blocks_that_see_the_outer_variables()
        {
            foreach (var (language, valid, invalid) in new[] { ("CSharp", "count * 2", "inner + 1"), ("VisualBasic", "count * 2", "inner + 1") })
            {
                ExpressionsInScope Scopes(string childExpression)
                {
                    var root = new ExpressionsInScope(new List<IExpressionModel>(), new List<IVariableModel> { Variable("count", typeof(int)) },
                                                      new List<IVariableModel> { Variable("in_Name", typeof(string)) }, "1");
                    root.ChildScopes.Add(new ExpressionsInScope(new List<IExpressionModel> { Expression(childExpression), Expression("inner.Length + in_Name.Length") },
                                                                new List<IVariableModel> { Variable("inner", typeof(string)) }, id: "1.1", parent: root));
                    root.ChildScopes.Add(new ExpressionsInScope(new List<IExpressionModel> { new ArgumentModel { DefaultValue = "count", DefinedExpression = "ignored +" } },
                                                                new List<IVariableModel>(), id: "1.2", parent: root));
                    return root;
                }

                var compiler = ExpressionCompilerFactory.GetIExpressionCompiler(language);
                Assert.Empty(Errors(compiler.Compile(new[] { Scopes(valid), Scopes(valid) }, new[] { "System" }, CoreAssemblies)));
                Assert.NotEmpty(Errors(compiler.Compile(new[] { Scopes(valid), Scopes("unknown + 1") }, new[] { "System" }, CoreAssemblies)));
            }
        }

        [Fact]
        public async Task The_references_analyzer_reports_the_references_that_the_code_does_not_use()
        {
            var compiler = ExpressionCompilerFactory.GetIExpressionCompiler(ExpressionLanguage.CSharp);
            var linq = typeof(Enumerable).Assembly.GetName().Name;
            var compilation = compiler.Compile(new[] { "text.Length" }, Array.Empty<string>(), CoreAssemblies, new[] { Variable("text", typeof(string)) });

            var analyzer = new UnusedReferencesAnalyzer(deepScan: false);
            var diagnostics = await compilation.WithAnalyzers(ImmutableArray.Create<DiagnosticAnalyzer>(analyzer)).GetAnalyzerDiagnosticsAsync();

            Assert.Equal(new[] { linq }, analyzer.UnusedCompilationReferences.Select(r => r.Name));
            Assert.Equal(new[] { typeof(Enumerable).Assembly.FullName }, ExpressionUtilities.GetUnusedReferences(diagnostics));
            Assert.Empty(ExpressionUtilities.GetUnusedReferences(diagnostics, new CancellationToken(true)));

            var used = compiler.Compile(new[] { "text.Where(c => c == 'a').Count()" }, new[] { "System.Linq" }, CoreAssemblies, new[] { Variable("text", typeof(string)) });
            var usedAnalyzer = new UnusedReferencesAnalyzer(deepScan: false);
            await used.WithAnalyzers(ImmutableArray.Create<DiagnosticAnalyzer>(usedAnalyzer)).GetAnalyzerDiagnosticsAsync();
            Assert.Empty(usedAnalyzer.UnusedCompilationReferences);
        }

        [Fact]
        public void Metadata_references_are_found_among_the_loaded_assemblies_and_symbols_turn_back_into_types()
        {
            Assert.Single(MetadataHelper.GetMetadataReferences(new[] { "System.Private.CoreLib", "No.Such.Assembly" }));
            Assert.Same(typeof(Enumerable).Assembly, MetadataHelper.GetAssemblyByName("System.Linq, Version=0.0.0.1, Culture=neutral"));

            var tree = CSharpSyntaxTree.ParseText("class C { System.Collections.Generic.Dictionary<string, int> a; int[] b; System.Text.StringBuilder c; }");
            var compilation = CSharpCompilation.Create("Types", new[] { tree }, MetadataHelper.GetMetadataReferences(CoreAssemblies.Append(typeof(System.Text.StringBuilder).Assembly.FullName)));
            var fields = compilation.GetTypeByMetadataName("C").GetMembers().OfType<IFieldSymbol>().ToDictionary(f => f.Name, f => f.Type);

            Assert.Equal(typeof(Dictionary<string, int>), SymbolToTypeHelper.GetType(fields["a"]));
            Assert.Equal(typeof(int[]), SymbolToTypeHelper.GetType(fields["b"]));
            Assert.Equal(typeof(System.Text.StringBuilder), SymbolToTypeHelper.GetType(fields["c"]));
        }

        [Fact]
        public void An_array_of_a_type_from_another_assembly_turns_back_into_its_type()
        {
            var regex = typeof(System.Text.RegularExpressions.Regex).Assembly.FullName;
            var tree = CSharpSyntaxTree.ParseText("class C { System.Text.RegularExpressions.Regex[] a; }");
            var compilation = CSharpCompilation.Create("Types", new[] { tree }, MetadataHelper.GetMetadataReferences(CoreAssemblies.Append(regex)));
            var field = compilation.GetTypeByMetadataName("C").GetMembers().OfType<IFieldSymbol>().Single();

            Assert.Equal(typeof(System.Text.RegularExpressions.Regex[]), SymbolToTypeHelper.GetType(field.Type));
        }
    }
}
