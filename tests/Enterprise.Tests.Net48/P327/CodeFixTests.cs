using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Services;
using UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.ViewModels;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Services;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Views;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using Xunit;
using CodeFixRegistry = UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.ServiceRegistry;

namespace Enterprise.Tests.P327
{
    /// <summary>The code fix of a coded workflow: the suggestion asked for a file's code, applying it, and its registration.</summary>
    public class CodeFixTests
    {
        /// <summary>No file has an open editor (the repository is internal to the plug-in, so Moq can't proxy it).</summary>
        private sealed class NoEditors : ICodeEditorRepository
        {
            public ICodeEditorWrapper GetEditor(string editorId) => null;
            public ICodeEditorWrapper GetEditorByFilePath(string filePath) => null;
            public IEnumerable<ICodeEditorWrapper> GetAllEditors() => new ICodeEditorWrapper[0];
            public ICodeEditorWrapper Load(string filePath) => null;
            public void Remove(string editorId) { }
        }

        private sealed class Fixture
        {
            public readonly Mock<IAutopilotClient> Client = new Mock<IAutopilotClient>();
            public readonly Mock<ISimpleDocumentService> Documents = new Mock<ISimpleDocumentService>();
            public CodeFixRequestModel Sent;
            public readonly CodeFixService Service;

            public Fixture(string fixedCode)
            {
                var objects = new Mock<IObjectModelService>();
                objects.Setup(o => o.ExtractObjectDefinitions(It.IsAny<CancellationToken>(), true, false))
                    .ReturnsAsync(new List<ObjectModelDto> { new ObjectModelDto { Name = "Login" } });
                var types = new Mock<ICodedTypeDefinitionBuilder>();
                types.Setup(t => t.FromPath("Main.cs")).Returns(types.Object);
                types.Setup(t => t.WithInheritedMembers()).Returns(types.Object);
                types.Setup(t => t.WithRelatedTypeDefinitions(2)).Returns(types.Object);
                types.Setup(t => t.Build()).ReturnsAsync("class Helper {}");
                var project = new Mock<IProjectWrapper>();
                project.Setup(p => p.GetTargetFramework()).Returns(TargetFramework.Windows);
                var dispatcher = new Mock<IDispatcherService>();
                dispatcher.Setup(d => d.InvokeAsync(It.IsAny<Func<Task<bool>>>())).Returns<Func<Task<bool>>>(f => f());
                Client.Setup(c => c.RequestAsync<CodeFixRequestModel, CodeFixResponseModel>(It.IsAny<CodeFixRequestModel>(), It.IsAny<TimeSpan>(), It.IsAny<CancellationToken>()))
                    .Callback<CodeFixRequestModel, TimeSpan, CancellationToken>((r, t, c) => Sent = r)
                    .ReturnsAsync(() => new CodeFixResponseModel { Reasoning = "x was undeclared", FixedCode = fixedCode });
                Service = new CodeFixService(Client.Object, null, objects.Object, project.Object, new Lazy<ICodedTypeDefinitionBuilder>(() => types.Object),
                    new NoEditors(), dispatcher.Object, Documents.Object, Mock.Of<IAutopilotAnalyticsService>(), Mock.Of<IProfile>());
            }
        }

        private static readonly CodeFixSuggestionData Data = new CodeFixSuggestionData { CodeSourceFilePath = "Main.cs", CorrelationId = "c-1" };
        private static readonly List<CodeErrorModel> Errors = new List<CodeErrorModel> { new CodeErrorModel { ErrorCode = "CS0103", ErrorMessage = "x", LineNumber = "3" } };

        [Fact]
        public async Task ASuggestionSendsTheCodeWithItsErrorsObjectsTypesAndFramework()
        {
            var f = new Fixture("class Main { int x; }");

            var result = await f.Service.GetFixSuggestionForContent("class Main { void M() { x++; } }", Data, Errors);

            Assert.Equal("class Main { int x; }", result.FixedCode);
            Assert.Equal("class Main { void M() { x++; } }", f.Sent.CurrentCode);
            Assert.Same(Errors, f.Sent.Errors);
            Assert.Equal("Login", Assert.Single(f.Sent.Objects).Name);
            Assert.Equal("class Helper {}", f.Sent.TypeDefinitions);
            Assert.Equal("Windows", f.Sent.TargetFramework);
            Assert.Equal("c-1", f.Sent.CorrelationId);
        }

        [Fact]
        public async Task AFixThatDoesNotParseKeepsOnlyItsReasoningAndAFailedRequestGivesNothing()
        {
            var broken = await new Fixture("class Main { int x; ").Service.GetFixSuggestionForContent("code", Data, Errors);
            Assert.Equal(string.Empty, broken.FixedCode);
            Assert.Equal("x was undeclared", broken.Reasoning);

            var f = new Fixture("class Main {}");
            f.Client.Setup(c => c.RequestAsync<CodeFixRequestModel, CodeFixResponseModel>(It.IsAny<CodeFixRequestModel>(), It.IsAny<TimeSpan>(), It.IsAny<CancellationToken>()))
                .ThrowsAsync(new TimeoutException());
            var failed = await f.Service.GetFixSuggestionForContent("code", Data, Errors);
            Assert.Null(failed.Reasoning);
            Assert.Null(failed.FixedCode);
        }

        [Fact]
        public async Task ASuggestionForAFileWithNoEditorIsNotAppliedUnlessItsDocumentOpens()
        {
            var f = new Fixture("class Main {}");
            var fix = new CodeFixResponseModel { FixedCode = "class Main {}" };

            Assert.False(await f.Service.ApplySuggestion(fix, Data));
            f.Documents.Verify(d => d.TryOpenAsync(It.IsAny<string>(), It.IsAny<bool>()), Times.Never);

            f.Documents.Setup(d => d.TryOpenAsync("Main.cs", false)).ReturnsAsync(false);
            Assert.False(await f.Service.ApplySuggestion(fix, Data, openDocument: true));
            f.Documents.Verify(d => d.TryOpenAsync("Main.cs", false), Times.Once);
            f.Documents.Verify(d => d.SaveDocument(It.IsAny<string>()), Times.Never);
        }

        [Fact]
        public void TheFixIsRegisteredOnlyUnderItsFlagOutsideTheConsoleWithNoOpsAlways()
        {
            var locator = new Mock<IServiceLocator>();
            var profile = new Mock<IProfile>();
            CodeFixRegistry.RegisterInShellProcess(locator.Object, profile.Object);
            CodeFixRegistry.RegisterInProjectProcess(locator.Object, profile.Object);
            locator.Verify(l => l.RegisterType<ICodeFixCardViewModel, CodeFixCardViewModelNoOp>(RegistrationType.Transient));
            Assert.Single(locator.Invocations);

            profile.Setup(p => p.GetFlag("EnableCodeFix")).Returns(true);
            locator.Invocations.Clear();
            CodeFixRegistry.RegisterInShellProcess(locator.Object, profile.Object);
            CodeFixRegistry.RegisterInProjectProcess(locator.Object, profile.Object);
            locator.Verify(l => l.RegisterType<ICodeFixShellEndpoint, CodeFixShellEndpoint>(It.IsAny<RegistrationType>()));
            locator.Verify(l => l.RegisterType<ICodeFixCardViewModel, CodeFixCardViewModel>(RegistrationType.Transient));
            locator.Verify(l => l.RegisterType<ICodeFixService, CodeFixService>(It.IsAny<RegistrationType>()));
            locator.Verify(l => l.RegisterType<ICodeFixProjectEndpoint, CodeFixProjectEndpoint>(It.IsAny<RegistrationType>()));
            Assert.Equal(4, locator.Invocations.Count);

            locator.Invocations.Clear();
            CodeFixRegistry.RegisterMandatoryInShellProcess(locator.Object, profile.Object);
            CodeFixRegistry.RegisterMandatoryInProjectProcess(locator.Object, profile.Object);
            locator.Verify(l => l.RegisterType<ICodeFixShellEndpoint, CodeFixShellEndpointNoOp>(RegistrationType.InstancePerLifetimeScope));
            locator.Verify(l => l.RegisterType<ICodeFixService, CodeFixServiceNoOp>(RegistrationType.InstancePerLifetimeScope));
        }
    }
}
