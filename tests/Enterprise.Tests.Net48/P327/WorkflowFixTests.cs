using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.Accessibility;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Interfaces.Errors;
using UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.ViewModels;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Services;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.ViewModels;
using UiPath.Studio.Plugin.Workflow.Contracts.Analytics.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Workflow.Shared.Validation.Interfaces;
using Xunit;

namespace Enterprise.Tests.P327
{
    public class WorkflowFixTests
    {
        private static ErrorSource Error(string description, string file, TraceLevel level = TraceLevel.Error) =>
            new ErrorSource(description, file) { Level = level, ErrorDetails = new GenericErrorDetails(new ErrorActivityId("Assign_1"), file, description, null, null) };

        private static bool Contains(List<ErrorSource> errors, ErrorSource error)
        {
            lock (errors)
                return errors.Contains(error);
        }

        private sealed class ErrorsFixture
        {
            public readonly Mock<IErrorsServicesRepository> Analyzer = new Mock<IErrorsServicesRepository>();
            public readonly Mock<IDocumentService> Documents = new Mock<IDocumentService>();
            public readonly Mock<IProjectLoaderService> ProjectLoader = new Mock<IProjectLoaderService>();
            public readonly Mock<IDesignersErrorShellEndpoint> Designers = new Mock<IDesignersErrorShellEndpoint>();
            public readonly ActiveDocumentErrorService Service;
            public readonly List<ErrorSource> Added = new List<ErrorSource>();
            public readonly List<ErrorSource> Removed = new List<ErrorSource>();

            public ErrorsFixture(string activeFile)
            {
                var document = new Mock<IDocument>();
                document.SetupGet(d => d.FilePath).Returns(activeFile);
                Documents.SetupGet(d => d.ActiveDocument).Returns(document.Object);
                Service = new ActiveDocumentErrorService(Analyzer.Object, Documents.Object, ProjectLoader.Object, Designers.Object);
                Service.ErrorsAdded += (s, e) => { lock (Added) Added.AddRange(e); };
                Service.ErrorsRemoved += (s, e) => { lock (Removed) Removed.AddRange(e); };
            }
        }

        [Fact]
        public void ActiveDocumentErrorsKeepTheDesignerErrorsOfTheActiveFileAsADiff()
        {
            var f = new ErrorsFixture("Main.xaml");
            var a = Error("A", "Main.xaml");
            var b = Error("B", "Main.xaml");
            var c = Error("C", "Main.xaml");

            f.Designers.Raise(d => d.ErrorsChanged += null, new ErrorsChangedEventArgs("Main.xaml", new[] { a, b, Error("warning", "Main.xaml", TraceLevel.Warning) }));
            Assert.Equal(new[] { a, b }, f.Added);
            Assert.Equal(2, f.Service.ErrorsCount);

            f.Added.Clear();
            f.Designers.Raise(d => d.ErrorsChanged += null, new ErrorsChangedEventArgs("Main.xaml", new[] { b, c }));
            Assert.Equal(new[] { c }, f.Added);
            Assert.Equal(new[] { a }, f.Removed);

            // Another file's designer errors are not tracked.
            f.Designers.Raise(d => d.ErrorsChanged += null, new ErrorsChangedEventArgs("Other.xaml", new[] { Error("D", "Other.xaml") }));
            Assert.Equal(new[] { b, c }.OrderBy(e => e.Description), f.Service.GetErrors().OrderBy(e => e.Description));

            f.ProjectLoader.Raise(p => p.ProjectUnloaded += null, EventArgs.Empty);
            Assert.Equal(0, f.Service.ErrorsCount);
        }

        [Fact]
        public async Task AnalyzerErrorsCountForCSharpFilesAndWarningsOnlyWhileTheirFileIsActive()
        {
            var f = new ErrorsFixture("Code.cs");
            var codeError = Error("CS0103", "Code.cs");
            var xamlError = Error("analyzer error", "Main.xaml");
            var xamlWarning = Error("analyzer warning", "Main.xaml", TraceLevel.Warning);

            f.Analyzer.Raise(r => r.ErrorAdded += null, f.Analyzer.Object, codeError);
            f.Analyzer.Raise(r => r.ErrorAdded += null, f.Analyzer.Object, xamlError);
            f.Analyzer.Raise(r => r.ErrorAdded += null, f.Analyzer.Object, xamlWarning);
            Assert.Equal(new[] { codeError }, f.Service.GetErrors());

            // Switching to the workflow brings its stored analyzer warning in and takes the code error out.
            var workflow = new Mock<IDocument>();
            workflow.SetupGet(d => d.FilePath).Returns("Main.xaml");
            f.Designers.Setup(d => d.GetErrorsAsync("Main.xaml")).ReturnsAsync(new ErrorSource[0]);
            var oldDocument = f.Documents.Object.ActiveDocument;
            f.Documents.SetupGet(d => d.ActiveDocument).Returns(workflow.Object);
            var changed = false;
            f.Service.ActiveDocumentChanged += (s, e) => changed = true;
            f.Documents.Raise(d => d.ActiveDocumentChanged += null, f.Documents.Object, new ChangeEventArgs<IDocument>(oldDocument, workflow.Object));
            await Task.Delay(50);

            Assert.True(changed);
            Assert.Equal(new[] { xamlWarning }, f.Service.GetErrors());
            Assert.Contains(codeError, f.Removed);
        }

        [Fact]
        public async Task SwitchingDocumentsKeepsOnlyTheFetchedDesignerErrorsOfTheNewFile()
        {
            var f = new ErrorsFixture("Main.xaml");
            var error = Error("E", "Flow.xaml");
            var stale = Error("S", "Flow.xaml");
            var fetched = new TaskCompletionSource<IEnumerable<ErrorSource>>();
            var workflow = new Mock<IDocument>();
            workflow.SetupGet(d => d.FilePath).Returns("Flow.xaml");
            f.Designers.Setup(d => d.GetErrorsAsync("Flow.xaml")).Returns(fetched.Task);
            var oldDocument = f.Documents.Object.ActiveDocument;
            f.Documents.SetupGet(d => d.ActiveDocument).Returns(workflow.Object);

            f.Documents.Raise(d => d.ActiveDocumentChanged += null, f.Documents.Object, new ChangeEventArgs<IDocument>(oldDocument, workflow.Object));
            // A designer change arrives while the new file's errors are being fetched.
            f.Designers.Raise(d => d.ErrorsChanged += null, new ErrorsChangedEventArgs("Flow.xaml", new[] { stale }));
            fetched.SetResult(new[] { error, Error("W", "Flow.xaml", TraceLevel.Warning) });
            // The fetch's continuation runs on another thread; its last effect is the fetched error's addition.
            for (var i = 0; i < 500 && !Contains(f.Added, error); i++)
            {
                await Task.Delay(20);
            }

            Assert.Equal(new[] { error }, f.Service.GetErrors());
            Assert.Equal(new[] { stale }, f.Removed);
        }

        private sealed class CardFixture
        {
            public readonly Mock<IWorkflowFixShellEndpoint> Endpoint = new Mock<IWorkflowFixShellEndpoint>();
            public readonly Mock<IErrorNavigatorService> Navigator = new Mock<IErrorNavigatorService>();
            public readonly Mock<IAutopilotAnalyticsService> Analytics = new Mock<IAutopilotAnalyticsService>();
            public readonly Mock<IScreenReaderService> ScreenReader = new Mock<IScreenReaderService>();
            public readonly ErrorSource Error = WorkflowFixTests.Error("Compiler error(s) encountered", "Main.xaml");
            public readonly WorkflowFixCardViewModel Card;

            public CardFixture()
            {
                Navigator.Setup(n => n.NavigateToErrorAsync(It.IsAny<GenericErrorDetails>())).Returns(Task.CompletedTask);
                Card = new WorkflowFixCardViewModel(Error, Endpoint.Object, new CommandFactory(null), Navigator.Object, Analytics.Object, ScreenReader.Object);
            }
        }

        [Fact]
        public async Task WorkflowFixCardLoadsTheSuggestionAppliesItAndTakesFeedbackOnce()
        {
            var f = new CardFixture();
            var response = new WorkflowFixResponseModel { Id = "corr-1", Reasoning = "The variable is not declared.", FixedWorkflow = "fixed" };
            f.Endpoint.Setup(e => e.GetFixSuggestion("Main.xaml", It.Is<List<string>>(l => l.Single() == "Compiler error(s) encountered"), It.IsAny<CancellationToken>())).ReturnsAsync(response);
            f.Endpoint.Setup(e => e.ApplySuggestion(response, f.Error)).ReturnsAsync(true);

            await f.Card.GetSuggestion(CancellationToken.None);
            Assert.Equal(SuggestionState.Loaded, f.Card.SuggestionState);
            Assert.Equal("The variable is not declared.", f.Card.SuggestionText);
            Assert.True(f.Card.HasAutoFix);

            var applied = false;
            f.Card.SuggestionApplied += (s, e) => applied = true;
            await f.Card.ApplySuggestion();
            Assert.True(applied);
            Assert.Equal(SuggestionState.Applied, f.Card.SuggestionState);

            f.Card.SendFeedbackCommand.Execute(true);
            f.Card.SendFeedbackCommand.Execute(false);
            Assert.Equal(FeedbackState.Liked, f.Card.FeedbackState);
            Assert.False(f.Card.CanSendFeedback);
            f.Analytics.Verify(a => a.TrackAiEvent(It.Is<AiRequestData>(d => d.Step == "feedback" && d.CorrelationId == "corr-1"), It.IsAny<List<(string, object)>>()), Times.Once);

            // An applied card keeps its state when the other cards' suggestions are invalidated.
            f.Card.InvalidateSuggestion();
            Assert.Equal(SuggestionState.Applied, f.Card.SuggestionState);
        }

        [Fact]
        public async Task WorkflowFixCardWithoutReasoningOffersNoFixAndAFailedApplyIsShown()
        {
            var f = new CardFixture();
            f.Endpoint.Setup(e => e.GetFixSuggestion(It.IsAny<string>(), It.IsAny<List<string>>(), It.IsAny<CancellationToken>()))
                .ReturnsAsync(new WorkflowFixResponseModel { Reasoning = "", FixedWorkflow = "fixed" });

            await f.Card.GetSuggestion(CancellationToken.None);
            Assert.Equal(SuggestionState.NotAvailable, f.Card.SuggestionState);
            Assert.False(f.Card.HasAutoFix);

            f.Endpoint.Setup(e => e.ApplySuggestion(It.IsAny<WorkflowFixResponseModel>(), f.Error)).ReturnsAsync(false);
            await f.Card.ApplySuggestion();
            Assert.Equal(SuggestionState.FailedToApply, f.Card.SuggestionState);

            f.Card.InvalidateSuggestion();
            Assert.Equal(SuggestionState.NotLoaded, f.Card.SuggestionState);
        }

        [Fact]
        public void ExpandingACardNavigatesToTheErrorAndRequestsTheSuggestionOnce()
        {
            var f = new CardFixture();
            f.Endpoint.Setup(e => e.GetFixSuggestion(It.IsAny<string>(), It.IsAny<List<string>>(), It.IsAny<CancellationToken>()))
                .ReturnsAsync(new WorkflowFixResponseModel { Reasoning = "why" });

            f.Card.IsExpanded = true;
            f.Card.IsExpanded = false;
            f.Card.IsExpanded = true;

            f.Navigator.Verify(n => n.NavigateToErrorAsync(It.Is<GenericErrorDetails>(d => d.FilePath == "Main.xaml" && d.ActivityId.IdRef == "Assign_1")), Times.Exactly(2));
            f.Endpoint.Verify(e => e.GetFixSuggestion("Main.xaml", It.IsAny<List<string>>(), It.IsAny<CancellationToken>()), Times.Once);
        }

        [Fact]
        public async Task CodeFixCardSendsTheCompileErrorWithItsLine()
        {
            var endpoint = new Mock<ICodeFixShellEndpoint>();
            var details = new Mock<ICodeErrorsDetails>();
            details.SetupGet(d => d.Line).Returns(12);
            var error = new ErrorSource("The name 'x' does not exist", "Code.cs") { Code = "CS0103", ErrorDetails = details.Object };
            List<CodeErrorModel> sent = null;
            endpoint.Setup(e => e.GetFixSuggestion(It.IsAny<CodeFixSuggestionData>(), It.IsAny<List<CodeErrorModel>>(), It.IsAny<CancellationToken>()))
                .Callback<CodeFixSuggestionData, List<CodeErrorModel>, CancellationToken>((d, errors, ct) => sent = errors)
                .ReturnsAsync(new CodeFixResponseModel { Reasoning = "Declare x.", FixedCode = "" });
            var card = new CodeFixCardViewModel(error, new CommandFactory(null), Mock.Of<IErrorNavigatorService>(), endpoint.Object,
                Mock.Of<IAutopilotAnalyticsService>(), Mock.Of<IScreenReaderService>());

            await card.GetSuggestion(CancellationToken.None);

            var sentError = Assert.Single(sent);
            Assert.Equal(("CS0103", "The name 'x' does not exist", "12"), (sentError.ErrorCode, sentError.ErrorMessage, sentError.LineNumber));
            Assert.Equal(SuggestionState.Loaded, card.SuggestionState);
            Assert.False(card.HasAutoFix);
            endpoint.Verify(e => e.GetFixSuggestion(It.Is<CodeFixSuggestionData>(d => d.CodeSourceFilePath == "Code.cs" && !string.IsNullOrEmpty(d.CorrelationId)), It.IsAny<List<CodeErrorModel>>(), It.IsAny<CancellationToken>()));
        }

        [Fact]
        public void PanelShowsACardPerErrorOfTheActiveDocumentAndExpandsTheFirst()
        {
            var errors = new Mock<IActiveDocumentErrorService>();
            var workflowError = Error("workflow error", "Main.xaml");
            var codeError = Error("code error", "Code.cs");
            errors.Setup(e => e.GetErrors()).Returns(new[] { workflowError, codeError });
            var dispatcher = new Mock<IDispatcherService>();
            dispatcher.Setup(d => d.Invoke(It.IsAny<Action>(), It.IsAny<bool>())).Callback<Action, bool>((a, t) => a());
            var screenReader = new Mock<IScreenReaderService>();
            var created = new List<(string Kind, Mock<IFixCardViewModel> Card)>();
            Mock<T> NewCard<T>(ErrorSource e, string kind) where T : class, IFixCardViewModel
            {
                var card = new Mock<T>();
                card.SetupGet(c => c.Error).Returns(e);
                card.SetupProperty(c => c.IsExpanded);
                created.Add((kind, card.As<IFixCardViewModel>()));
                return card;
            }
            var panel = new WorkflowFixPanelViewModel(e => NewCard<IWorkflowFixCardViewModel>(e, "workflow").Object, e => NewCard<ICodeFixCardViewModel>(e, "code").Object,
                dispatcher.Object, errors.Object, screenReader.Object);

            panel.IsVisible = true;
            Assert.Equal(new[] { "workflow", "code" }, created.Select(c => c.Kind));
            Assert.True(panel.ErrorCards[0].IsExpanded);

            // Expanding one card collapses the others.
            panel.ErrorCards[1].IsExpanded = true;
            created[1].Card.Raise(c => c.ExpandedStateChanged += null, panel.ErrorCards[1], new ExpandedStateChangedEventArgs(true));
            Assert.False(panel.ErrorCards[0].IsExpanded);

            errors.Raise(e => e.ErrorsRemoved += null, errors.Object, new[] { workflowError, codeError });
            Assert.Empty(panel.ErrorCards);
            created[0].Card.Verify(c => c.Dispose());
            screenReader.Verify(s => s.SendNotification(panel.Message, ScreenReaderNotificationPriority.Normal, It.IsAny<string>()));
        }

        [Fact]
        public async Task ProjectEndpointForwardsToTheServiceAndRelaysItsAvailability()
        {
            var service = new Mock<IWorkflowFixService>();
            service.SetupGet(s => s.IsAvailable).Returns(true);
            var response = new WorkflowFixResponseModel();
            service.Setup(s => s.GetFixSuggestion("Main.xaml", It.IsAny<List<string>>(), It.IsAny<CancellationToken>())).ReturnsAsync(response);
            var endpoint = new WorkflowFixProjectEndpoint(service.Object);
            object sender = null;
            endpoint.AvailabilityChanged += (s, e) => sender = s;

            Assert.Same(response, await endpoint.GetFixSuggestion("Main.xaml", new List<string>()));
            Assert.True(await endpoint.GetIsAvailable());
            service.Raise(s => s.AvailabilityChanged += null, service.Object, EventArgs.Empty);
            Assert.Same(endpoint, sender);
        }
    }
}
