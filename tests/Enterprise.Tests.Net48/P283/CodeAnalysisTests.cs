using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Threading.Tasks;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using Moq;
using Newtonsoft.Json;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Adornments;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models.V2;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Classifiers;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Analysis;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using Xunit;
using EventPacket = UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Protocol.OmnisharpWireProtocol.EventPacket;

namespace Enterprise.Tests.P283
{
    /// <summary>
    /// The code analysis client: a document's highlights and code checks asked of the language server make the
    /// editor's model, and the analyze endpoint lists the server's diagnostics in the error list.
    /// </summary>
    public class CodeAnalysisTests
    {
        private const string Doc = "/project/Main.cs";

        /// <summary>The language server, answering each route with what the test gives it.</summary>
        private sealed class Server : IOmnisharpService
        {
            public readonly Dictionary<string, object> Answers = new Dictionary<string, object>();
            public readonly List<string> Routes = new List<string>();
            public event EventHandler<EventPacket> EventReceived;
            public event EventHandler<OmnisharpStartedEventArgs> OmnisharpStarted { add { } remove { } }
            public bool IsFullyIndexed => true;
            public OmnisharpStatus OmnisharpStatus { get; set; } = OmnisharpStatus.Started;
            public Task<bool> Initialize() => Task.FromResult(true);
            public Task SendRequest(string command, object request) => SendRequest<object>(command, request);

            public Task<T> SendRequest<T>(string command, object request)
            {
                Routes.Add(command);
                return Task.FromResult((T)Answers[command]);
            }

            public void Raise(string name, object body) =>
                EventReceived?.Invoke(this, new EventPacket { Event = name, Body = JsonConvert.SerializeObject(body) });
        }

        private static QuickFix Fix(string id, string level, int line = 2) =>
            new QuickFix { FileName = Doc, Id = id, LogLevel = level, Line = line, Column = 4, EndLine = line, EndColumn = 9, Text = id + " text" };

        private static (Server, CodeAnalysisService, Mock<IErrorsService>, CodeAnalyzeProjectEndpoint) Create(params QuickFix[] fixes)
        {
            var server = new Server();
            server.Answers[OmniSharp.OmniSharpEndpoints.V2.Highlight] = new SemanticHighlightResponse
            {
                Spans = new[] { new SemanticHighlightSpan { StartLine = 1, StartColumn = 5, EndLine = 1, EndColumn = 9, Type = (int)SemanticHighlightClassification.Keyword } },
            };
            server.Answers["/codecheck"] = new QuickFixResponse { QuickFixes = fixes.ToList() };
            var analysis = new CodeAnalysisService(server, new MockFileSystem(), null, null, null, null, null, null, Mock.Of<ICodeServicesGeneratorProjectEndpoint>());
            var errors = new Mock<IErrorsService>();
            var project = new Mock<IProjectWrapper>();
            project.Setup(p => p.GetProjectPath()).Returns("/project");
            var endpoint = new CodeAnalyzeProjectEndpoint(server, errors.Object, new MockFileSystem(), project.Object, analysis);
            return (server, analysis, errors, endpoint);
        }

        [Fact]
        public async Task A_documents_update_classifies_its_tokens_by_the_servers_highlights_and_keeps_its_code_check()
        {
            var (server, analysis, _, _) = Create(Fix("CS0103", "Error"), Fix("IDE0005", "Hidden"), Fix("IDE0055", "Info"));
            var updates = new List<OmnisharpUpdatedEventArgs>();
            analysis.OmnisharpModelUpdated += (s, e) => { updates.Add(e); return Task.CompletedTask; };

            await analysis.UpdateModelForDocumentAsync(Doc, "class A { }");

            Assert.Equal(new[] { OmniSharp.OmniSharpEndpoints.V2.Highlight, "/codecheck" }, server.Routes);
            Assert.Equal(SemanticHighlightClassification.Keyword, analysis.ClassifyToken(Doc, new TextPosition(1, 5), new TextPosition(1, 9)));
            Assert.Equal(SemanticHighlightClassification.Unknown, analysis.ClassifyToken(Doc, new TextPosition(1, 5), new TextPosition(1, 8)));
            Assert.Equal(SemanticHighlightClassification.Identifier, analysis.ClassifyToken("/project/Other.cs", new TextPosition(1, 5), new TextPosition(1, 9)));
            Assert.Equal(3, Assert.Single(updates).Fixes.Count);
            Assert.Equal(new[] { "CS0103" }, analysis.Model.QueryErrors(Doc).Select(f => f.Id));
            Assert.Equal(new[] { "IDE0005" }, analysis.Model.QueryUnusedItems(Doc).Select(f => f.Id));
            Assert.Equal(new[] { "CS0103", "IDE0005" }, analysis.Model.QueryQuickFixes(Doc).Select(f => f.Id));
        }

        [Fact]
        public async Task The_editors_parse_takes_the_unused_code_and_errors_of_the_analysis_and_the_places_to_generate_code_and_the_unused_code_is_faded_where_shown()
        {
            var (_, analysis, _, _) = Create(
                new QuickFix { FileName = Doc, Id = "IDE0005", LogLevel = "Hidden", Line = 0, Column = 0, EndLine = 0, EndColumn = 13, Text = "unused" },
                new QuickFix { FileName = Doc, Id = "CS1002", LogLevel = "Error", Line = 1, Column = 10, EndLine = 1, EndColumn = 10, Text = "; expected" },
                new QuickFix { FileName = Doc, Id = "IDE0051", LogLevel = "Hidden", Line = 1, Column = 15, EndLine = 1, EndColumn = 18, Text = "unused Run" });
            await analysis.UpdateModelForDocumentAsync(Doc, "...");
            var snapshot = new TextSnapshot(null, "using System;\nclass A { void Run() { } }\n// send an email\n");
            var wrapped = new Mock<IParser>();
            wrapped.Setup(p => p.Parse(It.IsAny<IParseRequest>())).Returns(Mock.Of<IDotNetParseData>());
            var parser = new CustomParser(wrapped.Object, analysis, () => new GenerationCandidateAnalysisService());

            var data = (CustomDotNetParseData)parser.Parse(new ParseRequest(Doc, snapshot));

            Assert.Equal(new[] { (0, 13), (29, 32) }, data.UnusedRanges.Select(r => (r.StartOffset, r.EndOffset)));
            var document = new Mock<ICodeDocument>();
            document.Setup(d => d.ParseData).Returns(data);
            Func<int, int, IEnumerable<(int, int)>> faded = (start, end) => new CustomUnusedRegionTagger(document.Object)
                .GetTags(new NormalizedTextSnapshotRangeCollection(new[] { new TextSnapshotRange(snapshot, start, end) }), null)
                .Select(t => (t.SnapshotRange.StartOffset, t.SnapshotRange.EndOffset));
            Assert.Equal(new[] { (29, 32) }, faded(20, 30));
            Assert.Equal(new[] { (0, 13), (29, 32) }, faded(0, 40));
            Assert.Empty(faded(14, 29));
            var error = Assert.Single(data.OmnisharpErrors);
            Assert.Single(data.Errors);
            var (start, end) = (error.PositionRange.StartPosition, error.PositionRange.EndPosition);
            Assert.Equal(("; expected", 1, 9, 1, 10), (error.Description, start.Line, start.Character, end.Line, end.Character));
            Assert.Collection(data.CodeGenerationCandidates,
                comment => Assert.Equal(("send an email", 3), (comment.GenerationPrompt, comment.InsertionLine)),
                method => Assert.IsType<CodeGenerationDeclarationCandidate>(method));
            wrapped.Setup(p => p.Parse(It.IsAny<IParseRequest>())).Returns(Mock.Of<IParseData>());
            Assert.Null(parser.Parse(new ParseRequest(Doc, snapshot)));
        }

        [Fact]
        public async Task A_source_link_gets_highlights_only_and_a_temporary_file_is_not_analyzed()
        {
            var (server, analysis, _, _) = Create(Fix("CS0103", "Error"));
            var updates = new List<OmnisharpUpdatedEventArgs>();
            analysis.OmnisharpModelUpdated += (s, e) => { updates.Add(e); return Task.CompletedTask; };

            await analysis.UpdateModelForDocumentAsync("/project/~Main.cs", "class A { }");
            await analysis.UpdateModelForDocumentAsync("$metadata$/System.String.cs", "class String { }");

            Assert.Equal(new[] { OmniSharp.OmniSharpEndpoints.V2.Highlight }, server.Routes);
            Assert.Null(Assert.Single(updates).Fixes);
        }

        [Fact]
        public async Task A_code_search_lists_the_servers_symbols_but_source_links_ranked_by_their_order_and_none_before_the_server_starts()
        {
            var server = new Server();
            server.Answers["/findsymbols"] = new FindSymbolsResponse
            {
                QuickFixes = new List<OmniSharp.Models.SymbolLocation>
                {
                    new OmniSharp.Models.SymbolLocation { FileName = "/project/src/Robot.cs", Line = 3, Column = 8, Text = "Robot" },
                    new OmniSharp.Models.SymbolLocation { FileName = "$metadata$/Project/RobotBase.cs", Line = 1, Column = 1, Text = "RobotBase" },
                    new OmniSharp.Models.SymbolLocation { FileName = "/project/Main.cs", Line = 9, Column = 4, Text = "RobotRun" },
                },
            };
            var project = new Mock<IProjectWrapper>();
            project.Setup(p => p.GetProjectPath()).Returns("/project");
            var search = new CodeSearchLocationProjectEndpoint(server, project.Object);
            var parameters = UiPath.Shared.JsonValueFactory.Create(new SearchParameters { SearchString = "Robot" });

            var results = (await search.GetSearchResults(parameters, default)).Unwrap();

            Assert.Equal(new[] { ("Robot", 0.95), ("RobotRun", 0.905) }, results.Select(r => (r.Name, Math.Round(r.Weight, 3))));
            var id = Assert.IsType<UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models.CodeSearchResultId>(results[0].Id);
            Assert.Equal(("/project/src/Robot.cs", 3, 8), (id.FilePath, id.Line, id.Column));
            Assert.Equal(Path.Combine("src", "Robot.cs"), results[0].Description);
            Assert.All(results, r => Assert.Equal("CodeSearchLocation", r.LocationId));

            server.OmnisharpStatus = OmnisharpStatus.NotStarted;
            Assert.Empty((await search.GetSearchResults(parameters, default)).Unwrap());
            Assert.Single(server.Routes);
        }

        [Fact]
        public async Task A_project_analysis_lists_each_files_diagnostics_once_with_details_and_reports_them_to_the_shell()
        {
            var (server, _, errors, endpoint) = Create();
            var shell = new Mock<ICodeProjectShellEndpoint>();
            ItemValidationResult finished = null;
            shell.Setup(s => s.OnProjectAnalyzeFinished(It.IsAny<ItemValidationResult>())).Callback<ItemValidationResult>(r => finished = r).ReturnsAsync(new UiPath.Studio.Plugin.Workflow.Contracts.Services.Void());
            endpoint.Connect(shell.Object);
            // What the error list is given, read when it is given.
            var listed = new List<(string Code, TraceLevel Level, string File, int Line, int Column, string Link)>();
            errors.Setup(e => e.AddError(It.IsAny<ErrorSource>())).Callback<ErrorSource>(e =>
            {
                var d = (CodeErrorsDetails)e.ErrorDetails;
                listed.Add((e.Code, e.Level, e.File, d.Line, d.Column, d.DocumentationLink));
            });

            server.Raise("BackgroundDiagnosticStatus", new BackgroundDiagnosticStatusMessage { Status = BackgroundDiagnosticStatus.Started });
            server.Raise("Diagnostic", new DiagnosticMessage
            {
                Results = new[]
                {
                    new DiagnosticResult { FileName = Doc, QuickFixes = new[] { Fix("CS0103", "Error"), Fix("CS0103", "Error"), Fix("CS9999", "Warning", 5), Fix("IDE0005", "Hidden") } },
                    new DiagnosticResult { FileName = "/project/.local/install/Gen.cs", QuickFixes = new[] { Fix("CS0103", "Error") } },
                },
            });
            server.Raise("BackgroundDiagnosticStatus", new BackgroundDiagnosticStatusMessage { Status = BackgroundDiagnosticStatus.Progress, NumberFilesTotal = 40, NumberFilesRemaining = 15 });
            server.Raise("BackgroundDiagnosticStatus", new BackgroundDiagnosticStatusMessage { Status = BackgroundDiagnosticStatus.Finished });

            shell.Verify(s => s.OnProjectAnalyzeUpdate(25));
            errors.Verify(e => e.RemoveErrors(Doc), Times.Once);
            Assert.Equal(new[]
            {
                ("CS0103", TraceLevel.Error, Doc, 3, 4, "https://learn.microsoft.com/en-us/dotnet/csharp/language-reference/compiler-messages/cs0103"),
                ("CS9999", TraceLevel.Warning, Doc, 6, 4, "https://learn.microsoft.com/en-us/dotnet/csharp/misc/cs9999"),
            }, listed.OrderBy(e => e.Code));
            Assert.Equal(2, finished.Errors.Count);
            Assert.All(finished.Errors, e => Assert.Null(e.ErrorDetails));
        }
    }
}
