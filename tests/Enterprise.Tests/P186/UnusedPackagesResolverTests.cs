using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedItemsResolver.Services;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver.Models;
using Xunit;
using Resolver = UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver.UnusedPackagesResolver;

namespace Enterprise.Tests.P186
{
    public class UnusedPackagesResolverTests
    {
        private sealed class Activity : IActivityModel
        {
            private readonly List<IActivityModel> _children = new();

            public string Id { get; init; }
            public IWorkflowElement ImmediateParent { get; private set; }
            public string Type { get; init; } = "No.Such.Activity, No.Such.Assembly";
            public IReadOnlyCollection<IActivityModel> Children => _children;
            public IReadOnlyCollection<IVariableModel> Variables { get; init; } = Array.Empty<IVariableModel>();
            public IReadOnlyCollection<IVariableModel> DelegateArguments { get; init; } = Array.Empty<IVariableModel>();
            public IReadOnlyCollection<IArgumentModel> Arguments { get; init; } = Array.Empty<IArgumentModel>();

            public IEnumerable<IExpressionModel> GetExpressions() => Arguments;

            public IEnumerable<IExpressionContainer> GetChildExpressionContainers() => _children;

            public Activity Add(Activity child)
            {
                child.ImmediateParent = this;
                _children.Add(child);
                return this;
            }
        }

        private sealed record Project(string ExpressionLanguage) : IProjectSummary;

        private sealed record Workflow(IActivityModel Root, IReadOnlyCollection<IArgumentModel> Arguments, IReadOnlyCollection<string> ImportedNamespaces, IProjectSummary Project) : IWorkflowModel;

        private sealed record CodeFile(string SourceCode) : ICodeSourceFileModel;

        private static ArgumentModel Argument(string name, string expression = null, Type type = null) =>
            new ArgumentModel { Name = name, DisplayName = name, DefinedExpression = expression, Type = (type ?? typeof(string)).AssemblyQualifiedName };

        private static Workflow AssignWorkflow(string language, string expression, params string[] namespaces)
        {
            var root = new Activity { Id = "Sequence_1", Variables = new[] { Argument("text") } };
            root.Add(new Activity { Id = "Assign_1", Type = typeof(XDocument).AssemblyQualifiedName, Arguments = new[] { Argument("Value", expression) } });
            return new Workflow(root, new[] { Argument("in_Count", type: typeof(int)) }, namespaces, new Project(language));
        }

        private static PackageWithDependencies Package(string name, Type type) => new PackageWithDependencies { Name = name, Assemblies = new[] { type.Assembly.Location } };

        [Fact]
        public void The_scope_tree_holds_each_activitys_expressions_and_variables_with_argument_names_hidden()
        {
            var workflow = AssignWorkflow("CSharp", "text + in_Count");

            var root = WorkflowTreeBuilder.GetRootScope(workflow.Root, null, workflow.Arguments);
            var assign = Assert.Single(root.ChildScopes);

            Assert.Equal(("Sequence_1", "Assign_1"), (root.Id, assign.Id));
            Assert.Same(root, assign.Parent);
            Assert.Equal(new[] { "text" }, root.Arguments.Select(v => v.DisplayName));
            Assert.Equal(new[] { "in_Count" }, root.OuterScopeArguments.Select(v => v.DisplayName));
            Assert.Equal(new[] { ("_", "text + in_Count") }, assign.Expressions.Select(e => (((IArgumentModel)e).DisplayName, e.DefinedExpression)));
            Assert.Equal(new[] { "text", "in_Count" }, assign.OuterScopeArguments.Select(v => v.DisplayName));
            Assert.Null(WorkflowTreeBuilder.GetRootScope(null, null, Array.Empty<IArgumentModel>()));
        }

        [Fact]
        public async Task Packages_that_neither_expressions_activities_nor_coded_workflows_use_are_unused()
        {
            var packages = new[]
            {
                Package("Regex.Package", typeof(Regex)),
                Package("Activity.Package", typeof(XDocument)),
                Package("Template.Package", typeof(Antlr4.StringTemplate.Template)),
                new PackageWithDependencies { Name = "Missing.Package", Assemblies = new[] { "/no/such/Missing.dll" } },
            };
            var workflows = new IWorkflowModel[] { AssignWorkflow("CSharp", "Regex.IsMatch(text, \"a\") ? in_Count : 0", "System.Text.RegularExpressions") };
            var resolver = new Resolver();

            var unused = await resolver.GetUnusedPackages(workflows, Array.Empty<ICodeSourceFileModel>(), packages, CancellationToken.None);
            Assert.Equal(new[] { "Template.Package", "Missing.Package" }, unused.Select(p => p.Name));

            var codeFiles = new ICodeSourceFileModel[] { new CodeFile("public class Coded { public string Run() => new Antlr4.StringTemplate.Template(\"x\").Render(); }") };
            unused = await resolver.GetUnusedPackages(workflows, codeFiles, packages, CancellationToken.None);
            Assert.Equal(new[] { "Missing.Package" }, unused.Select(p => p.Name));

            Assert.Null(await resolver.GetUnusedPackages(workflows, codeFiles, packages, new CancellationToken(true)));
        }

        [Fact]
        public async Task A_workflows_deep_scan_lists_its_imported_namespaces_that_no_reference_holds()
        {
            var assemblies = new[] { typeof(object).Assembly, typeof(Enumerable).Assembly, typeof(Regex).Assembly };
            foreach (var language in new[] { "CSharp", "VisualBasic" })
            {
                var workflow = AssignWorkflow(language, "Regex.IsMatch(text, \"a\")", "System.Text.RegularExpressions", "Missing.Namespace", "GlobalVariablesNamespace");

                var result = await new Resolver().AnalyzeReferencedAssemblies(workflow, assemblies, CancellationToken.None);

                Assert.Equal(new[] { "Missing.Namespace" }, result.UnavailableNamespaces);
                Assert.Contains(typeof(Regex).Assembly.GetName().Name, result.UsedAssembliesReferences);
                Assert.DoesNotContain(typeof(Enumerable).Assembly.GetName().Name, result.UsedAssembliesReferences);
            }
        }

        [Fact]
        public void A_package_counts_as_used_by_its_own_name_or_by_any_of_its_assemblies()
        {
            var byName = new PackageWithDependencies { Name = "A" };
            var byAssembly = new PackageWithDependencies { Name = "B" };
            var unusedPackage = new PackageWithDependencies { Name = "C" };
            var dictionary = new Dictionary<PackageWithDependencies, HashSet<string>>
            {
                [byName] = new HashSet<string>(),
                [byAssembly] = new HashSet<string> { "B.Core", "B.Extra" },
                [unusedPackage] = new HashSet<string> { "C.Core" },
            };

            Assert.Equal(new[] { unusedPackage }, Resolver.GetUnusedPackages(dictionary, new[] { "A", "B.Extra" }));
        }
    }
}
