using System;
using System.Collections.Generic;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Threading.Tasks;
using Moq;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.TestExplorer.Execution;
using UiPath.Studio.Plugin.TestExplorer.Execution.Services;
using UiPath.Studio.Plugin.TestExplorer.Execution.ViewModels;
using UiPath.Studio.Plugin.TestExplorer.FileTree.Models;
using UiPath.Studio.Plugin.TestExplorer.FileTree.Services;
using UiPath.Studio.Plugin.TestExplorer.FileTree.ViewModels;
using UiPath.Studio.Plugin.TestExplorer.Generation.Services;
using UiPath.Studio.Plugin.TestExplorer.Utils;
using UiPath.Studio.Plugin.TestManagement.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Testing.Contracts.Document;
using Xunit;

namespace Enterprise.Tests.P430
{
    public class TestExplorerTests
    {
        private const string ProjectDirectory = "/proj";

        private static IProjectService Project(IEnumerable<ProjectFileInfo> files, params string[] entryPoints)
        {
            var designOptions = new DesignOptions { FileInfoCollection = files.ToList() };
            var workflowProject = Mock.Of<IWorkflowProject>(w => w.DesignOptions == designOptions
                && w.ProjectDirectory == ProjectDirectory
                && w.EntryPoints == entryPoints.Select(e => new EntryPoint { FilePath = e }).ToList());
            var project = Mock.Of<IWorkflowProjectModel>(p => p.Directory == ProjectDirectory && p.InternalProject == workflowProject);
            return Mock.Of<IProjectService>(s => s.CurrentProject == project);
        }

        private const string CheckTotals = @"using System;
public class CheckTotals : CodedWorkflow
{
    [TestCase]
    public void Execute()
    {
        RunWorkflow(""Flows/Login.xaml"");
        this.RunWorkflow(""Flows/Qualified.xaml"");
        var path = ""Flows/Variable.xaml"";
        RunWorkflow(path);
        RunWorkflowAsync(""Flows/Pay.xaml"", new Dictionary<string, object>());
    }
}";

        [Fact]
        public void Coded_test_cases_map_to_the_workflows_that_their_test_method_runs_by_literal_path()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddFile("/proj/Tests/CheckTotals.cs", new MockFileData(CheckTotals));
            fileSystem.AddFile("/proj/Tests/Helper.cs", new MockFileData("public class Helper { public void Execute() { RunWorkflow(\"A.xaml\"); } }"));
            var files = new ProjectFileInfo[]
            {
                new TestCaseFileInfo("Tests/CheckTotals.cs"),
                new TestCaseFileInfo("Tests/Helper.cs"),
                new TestCaseFileInfo("Tests/Flow.xaml"),
                new TestCaseFileInfo("Tests/Missing.cs"),
                new ProjectFileInfo { FileName = "Other.cs" },
            };
            var service = new CodedWorkflowDiscoveryService(Project(files, "Main.cs", "Tests/CheckTotals.cs", "Main.xaml"), fileSystem);

            // The missing file's read fails: it is traced and the files read before it are kept.
            var result = service.GetInvokedCodedWorkflowsByTestCase();
            Assert.Equal(new[] { "Tests/CheckTotals.cs" }, result.Keys);
            Assert.Equal(new[] { "Flows/Login.xaml", "Flows/Pay.xaml" }, result["Tests/CheckTotals.cs"].OrderBy(p => p));

            Assert.Empty(service.GetInvokedCodedWorkflowsByTestCase(new[] { "/proj/Tests/Helper.cs" }));
            Assert.Equal(new[] { "Main.cs" }, service.GetAllCodedWorkflowFiles(asRelativePath: true));
            Assert.Equal(new[] { "/proj/Main.cs" }, service.GetAllCodedWorkflowFiles());
        }

        private sealed class FromManualTemplate : IDocumentTemplate, INewTestCaseFromManualTemplate
        {
            public string Destination { get; set; }

            public IEnumerable<string> Steps { get; set; }
        }

        private const string GeneratedTestCase = "public class Generated : CodedWorkflow\n{\n    [TestCase]\n    public void Execute()\n    {\n    }\n}\n";

        private sealed class Generation
        {
            public readonly MockFileSystem FileSystem = new MockFileSystem();
            public readonly FromManualTemplate Template = new FromManualTemplate();
            public readonly Mock<ITemplateService> Templates = new Mock<ITemplateService>();
            public readonly Mock<ITestManagerService> TestManager = new Mock<ITestManagerService>();
            public readonly Mock<ICodeGenerationServiceShellService> CodeGeneration = new Mock<ICodeGenerationServiceShellService>();
            public readonly List<ITestExplorerNode> Generated = new List<ITestExplorerNode>();
            public readonly TestCaseGenerationService Service;

            public Generation(bool canEdit = true, bool generativeAi = false)
            {
                FileSystem.AddDirectory(ProjectDirectory);
                FileSystem.AddFile("/proj/Login check.cs", new MockFileData("taken"));
                Templates.Setup(t => t.GetTemplate<IDocumentTemplate>(It.IsAny<string>())).Returns(Template);
                var documents = new Mock<IDocumentService>();
                documents.Setup(d => d.CreateNewAsync(Template)).Returns(() =>
                {
                    FileSystem.AddFile(Template.Destination, new MockFileData(GeneratedTestCase));
                    return Task.FromResult(Mock.Of<IDocument>(d => d.FilePath == Template.Destination));
                });
                documents.Setup(d => d.SaveAsync(It.IsAny<IDocument>())).Returns(Task.CompletedTask);
                TestManager.Setup(t => t.GetManualTestSteps("P1", "T1")).ReturnsAsync(new[] { "Open the app", "Check the totals" });
                TestManager.Setup(t => t.LinkManualTestIssue(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>())).Returns(Task.CompletedTask);
                CodeGeneration.Setup(c => c.GenerateCode(It.IsAny<CodeGenerationOptions>(), default)).Returns(Task.CompletedTask);
                var profile = Mock.Of<IProfile>(p => p.GetFlag("EnableGenerativeAI") == generativeAi && p.GetFlag("EnableGenerateCode") == true);
                Service = new TestCaseGenerationService(documents.Object, Mock.Of<IApplicationStateService>(a => a.CanEditProject() == canEdit),
                    Project(Array.Empty<ProjectFileInfo>()), Templates.Object, () => TestManager.Object, profile, CodeGeneration.Object, FileSystem);
                Service.OnTestCaseGenerated += (sender, node) =>
                {
                    Generated.Add(node);
                    return Task.CompletedTask;
                };
            }
        }

        private static ITestExplorerNode ManualTestCase(TestCaseManualInfo info = null)
            => Mock.Of<ITestExplorerNode>(n => n.Name == "Login check" && n.NodeType == TestExplorerNodeType.ManualTestCase
                && n.ManualTestCaseInfo == (info ?? new TestCaseManualInfo("Login check", "T1", "K-1", "P1")));

        [Fact]
        public async Task A_manual_test_case_becomes_a_coded_test_case_with_its_steps_under_a_free_name_and_is_linked_to_it()
        {
            var generation = new Generation();
            var item = ManualTestCase();

            await generation.Service.CreateGeneratedDefaultCodedTestCase(item);

            generation.Templates.Verify(t => t.GetTemplate<IDocumentTemplate>(TestCaseGenerationService.NewCodedTestCaseFromManualId));
            Assert.Equal("/proj/Login check_1.cs", generation.Template.Destination);
            Assert.Equal(new[] { "Open the app", "Check the totals" }, generation.Template.Steps);
            Assert.Equal(new[] { item }, generation.Generated);
            generation.TestManager.Verify(t => t.LinkManualTestIssue("/proj/Login check_1.cs", "P1", "T1"));
            generation.CodeGeneration.VerifyNoOtherCalls();
        }

        [Fact]
        public async Task With_generative_ai_on_the_steps_become_the_prompt_at_the_body_of_the_generated_Execute_method()
        {
            var generation = new Generation(generativeAi: true);

            await generation.Service.CreateGeneratedDefaultCodedTestCase(ManualTestCase());

            generation.Templates.Verify(t => t.GetTemplate<IDocumentTemplate>(TestCaseGenerationService.GenerateCodedTestCaseFromManualId));
            generation.CodeGeneration.Verify(c => c.GenerateCode(
                It.Is<CodeGenerationOptions>(o => o.FilePath == "/proj/Login check_1.cs"
                    && o.PromptText == "Open the app" + Environment.NewLine + "Check the totals"
                    && o.Line == 5
                    && o.Offset == GeneratedTestCase.IndexOf("    {\n    }", StringComparison.Ordinal) + 5
                    && o.Source == CodeGenerationRequestSource.TestCaseGeneration),
                default));
            generation.TestManager.Verify(t => t.LinkManualTestIssue("/proj/Login check_1.cs", "P1", "T1"));
        }

        [Fact]
        public async Task Nothing_is_generated_while_the_project_cannot_be_edited_or_for_a_node_without_a_manual_test_case()
        {
            var locked = new Generation(canEdit: false);
            await locked.Service.CreateCodedTestCaseOnlyWithComments(ManualTestCase());

            var unlinked = new Generation();
            await unlinked.Service.CreateCodedTestCaseWithGenerativeAI(Mock.Of<ITestExplorerNode>(n => n.Name == "Login check"));

            foreach (var generation in new[] { locked, unlinked })
            {
                generation.TestManager.VerifyNoOtherCalls();
                Assert.Empty(generation.Generated);
                Assert.Null(generation.Template.Destination);
            }
        }

        private static TreeNodeViewModel<ITestExplorerNode> Node(TreeNodeViewModel<ITestExplorerNode> parent, TestExplorerNodeType type, string path,
            EditingStatus status = EditingStatus.Included, int? argumentIndex = null)
        {
            var model = Mock.Of<ITestExplorerNode>(n => n.NodeType == type && n.EditingStatus == status);
            Mock.Get(model).SetupGet(n => n.Identifier).Returns(new TestExplorerNodeIdentifier(path, argumentIndex));
            var node = new TreeNodeViewModel<ITestExplorerNode>(parent, model);
            parent?.Children.Add(node);
            return node;
        }

        private sealed class FilterListener : ITestExplorerFilterListener
        {
            public int Count;

            public void OnItemsFiltered() => Count++;
        }

        [Fact]
        public void The_status_filter_hides_in_progress_test_cases_with_their_data_variations_and_in_progress_workflows_by_their_own_toggles()
        {
            var workflow = Node(null, TestExplorerNodeType.Workflow, "Flows/Login.xaml");
            var inProgress = Node(workflow, TestExplorerNodeType.TestCase, "Tests/Draft.cs", EditingStatus.InProgress);
            var variation = Node(inProgress, TestExplorerNodeType.DataVariation, "Tests/Draft.cs", argumentIndex: 0);
            var published = Node(workflow, TestExplorerNodeType.TestCase, "Tests/Done.cs", EditingStatus.Published);
            var ignoredWorkflow = Node(null, TestExplorerNodeType.Workflow, "Flows/Old.xaml", EditingStatus.InProgress);
            var all = new[] { workflow, inProgress, variation, published, ignoredWorkflow };
            TestExplorerStatusFilteringViewModel statusFilter = null;
            var listener = new FilterListener();
            var filtering = new TestExplorerFilteringService(() => new[] { workflow, ignoredWorkflow },
                new TestExplorerExecutionCache(Enumerable.Empty<ITestExplorerExecutionListener>), () => new[] { statusFilter }, () => new[] { listener });
            statusFilter = new TestExplorerStatusFilteringViewModel(filtering);

            statusFilter.ShowInProgressTestCasesActive = false;
            Assert.Equal(new[] { true, false, false, true, true }, all.Select(n => n.IsVisible));

            statusFilter.ShowIgnoredWorkflowsActive = false;
            statusFilter.ShowIgnoredWorkflowsActive = false;
            Assert.Equal(new[] { true, false, false, true, false }, all.Select(n => n.IsVisible));
            Assert.Equal(2, listener.Count);

            statusFilter.Initialize();
            Assert.All(all, n => Assert.True(n.IsVisible));
        }

        [Fact]
        public void The_state_filter_counts_test_cases_by_result_and_hides_the_results_turned_off_down_to_a_data_variation()
        {
            var workflow = Node(null, TestExplorerNodeType.Workflow, "Flows/Login.xaml");
            var passed = Node(workflow, TestExplorerNodeType.TestCase, "Tests/Passed.cs");
            var failedVariation = Node(passed, TestExplorerNodeType.DataVariation, "Tests/Passed.cs", argumentIndex: 1);
            var failed = Node(workflow, TestExplorerNodeType.TestCase, "Tests/Failed.cs");
            var notRun = Node(workflow, TestExplorerNodeType.TestCase, "Tests/NotRun.cs");
            var queued = Node(workflow, TestExplorerNodeType.TestCase, "Tests/Queued.cs");
            var all = new[] { workflow, passed, failedVariation, failed, notRun, queued };
            TestExplorerStateFilteringViewModel stateFilter = null;
            var cache = new TestExplorerExecutionCache(() => new[] { stateFilter });
            var filtering = new TestExplorerFilteringService(() => new[] { workflow }, cache, () => new[] { stateFilter }, () => Enumerable.Empty<ITestExplorerFilterListener>());
            stateFilter = new TestExplorerStateFilteringViewModel(filtering, cache);
            cache.SetExecutionState(new TestExplorerNodeIdentifier("Tests/Passed.cs"), TestExplorerExecutionState.Successful);
            cache.SetExecutionState(new TestExplorerNodeIdentifier("Tests/Passed.cs", 1), TestExplorerExecutionState.Failed);
            cache.SetExecutionState(new TestExplorerNodeIdentifier("Tests/Failed.cs"), TestExplorerExecutionState.PreviouslyFailed);
            cache.SetExecutionState(new TestExplorerNodeIdentifier("Tests/Queued.cs"), TestExplorerExecutionState.QueuedRun);

            stateFilter.Initialize();
            Assert.Equal((1, 1, 1), (stateFilter.PassedTestsCount, stateFilter.FailedTestsCount, stateFilter.NotExecutedTestsCount));

            stateFilter.FailedTestsActive = false;
            Assert.Equal(new[] { true, true, false, false, true, true }, all.Select(n => n.IsVisible));

            stateFilter.NotExecutedTestsActive = false;
            stateFilter.PassedTestsActive = false;
            Assert.Equal(new[] { true, false, false, false, false, true }, all.Select(n => n.IsVisible));

            cache.SetExecutionState(new TestExplorerNodeIdentifier("Tests/NotRun.cs"), TestExplorerExecutionState.Successful);
            Assert.Equal((2, 1, 0), (stateFilter.PassedTestsCount, stateFilter.FailedTestsCount, stateFilter.NotExecutedTestsCount));
        }

        [Fact]
        public void Icons_follow_the_node_type_and_state_with_queued_workflows_keeping_their_own_icon()
        {
            Assert.Equal(TestExplorerConstants.TestCaseFailedUri, TestExplorerNodeType.TestCase.ToIconUri(TestExplorerExecutionState.Failed));
            Assert.Equal(TestExplorerConstants.WorkflowPreviouslyPassedIconUri, TestExplorerNodeType.Workflow.ToIconUri(TestExplorerExecutionState.PreviouslySuccessful));
            Assert.Equal(TestExplorerConstants.WorkflowNotExecutedUri, TestExplorerNodeType.Workflow.ToIconUri(TestExplorerExecutionState.QueuedRun));
            Assert.Equal(TestExplorerConstants.DebugWorkflowImageUri, TestExplorerNodeType.DataVariation.ToIconUri(TestExplorerExecutionState.QueuedDebug));
            Assert.Equal(string.Empty, TestExplorerNodeType.ManualTestCase.ToIconUri(TestExplorerExecutionState.Successful));
        }
    }
}
