using System;
using System.Collections.Generic;
using System.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using OmniSharp;
using OmniSharp.Mef;
using UiPath.Studio.CodedWorkflows.Analyzer;
using UiPath.Studio.CodedWorkflows.Analyzer.RequestHandlers;
using UiPath.Studio.CodedWorkflows.Analyzer.Requests;
using UiPath.Studio.CodedWorkflows.Analyzer.Responses;
using Xunit;

namespace Enterprise.Tests.P018
{
    /// <summary>
    /// The plug-in's handlers as the language server composes them (MEF), over a project folder
    /// made for each test.
    /// </summary>
    public sealed class CodedWorkflowsAnalyzerTests : IDisposable
    {
        private const string MainCode = "namespace Sample\n{\n    public class Program\n    {\n        public static string Run() => Format(new Lib.Greeter().Hello());\n\n        private static string Format(string text) => text + \"!\";\n    }\n}\n";

        private sealed class Environment : IOmniSharpEnvironment
        {
            public Environment(string folder) => TargetDirectory = folder;
            public LogLevel LogLevel => LogLevel.None;
            public int HostProcessId => 0;
            public string TargetDirectory { get; }
            public string SolutionFilePath => null;
            public string SharedDirectory => null;
            public string[] AdditionalArguments => Array.Empty<string>();
        }

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p018-" + Guid.NewGuid().ToString("N"));
        private readonly bool _symbolsFolderExisted = Directory.Exists(Constants.OmnisharpSourceSymbols);
        private readonly CompositionHost _host;
        private readonly string _libraryPath;

        public CodedWorkflowsAnalyzerTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "bin"));
            _libraryPath = Path.Combine(_folder, "bin", "Lib.dll");
            var library = CSharpCompilation.Create("Lib",
                new[] { CSharpSyntaxTree.ParseText("namespace Lib { public class Greeter { public int Count { get; set; } public string Hello() => \"hi\"; } }") },
                new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) },
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            Assert.True(library.Emit(_libraryPath).Success);
            File.WriteAllText(Path.Combine(_folder, "Main.cs"), MainCode);
            File.WriteAllText(Path.Combine(_folder, "~Main.cs"), "this is no code");

            _host = new ContainerConfiguration()
                .WithAssembly(typeof(OpenUiPathProjectRequestHandler).Assembly)
                .WithAssembly(typeof(OmniSharpWorkspace).Assembly)
                .WithExport<ILoggerFactory>(NullLoggerFactory.Instance)
                .WithExport<IOmniSharpEnvironment>(new Environment(_folder))
                .CreateContainer();
        }

        public void Dispose()
        {
            var project = Workspace.CurrentSolution.Projects.FirstOrDefault(p => p.Name == "Main.csproj");
            if (project != null)
            {
                _host.GetExport<ProjectFileSystemWatcher>().StopWatcher(project.Id).Wait();
            }

            _host.Dispose();
            Directory.Delete(_folder, true);
            if (!_symbolsFolderExisted && Directory.Exists(Constants.OmnisharpSourceSymbols) && !Directory.EnumerateFileSystemEntries(Constants.OmnisharpSourceSymbols).Any())
            {
                Directory.Delete(Constants.OmnisharpSourceSymbols);
            }
        }

        private OmniSharpWorkspace Workspace => _host.GetExport<OmniSharpWorkspace>();

        private Project MainProject => Workspace.CurrentSolution.Projects.Single(p => p.Name == "Main.csproj");

        private Task<TResponse> Send<TRequest, TResponse>(string endpoint, TRequest request)
        {
            var handler = _host.GetExports<Lazy<IRequestHandler, OmniSharpRequestHandlerMetadata>>()
                .Single(h => h.Metadata.EndpointName == endpoint && h.Metadata.Language == "UiPath").Value;
            return ((IRequestHandler<TRequest, TResponse>)handler).Handle(request);
        }

        private Task<OpenUiPathProjectResponse> Open(params string[] assemblyPaths) =>
            Send<OpenUiPathProjectRequest, OpenUiPathProjectResponse>("/openuipathproject", new OpenUiPathProjectRequest { ProjectName = "Main", AssemblyPaths = assemblyPaths });

        private async Task<string[]> Errors() =>
            (await MainProject.GetCompilationAsync()).GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error && d.Id != "CS5001").Select(d => d.Id).ToArray();

        private static (int Line, int Column) PositionOf(string code, string word)
        {
            var offset = code.IndexOf(word, StringComparison.Ordinal);
            var line = code.Take(offset).Count(c => c == '\n');
            return (line, offset - code.LastIndexOf('\n', offset - 1) - 1);
        }

        [Fact]
        public async Task Opening_a_project_puts_its_code_files_with_the_given_assemblies_into_the_workspace()
        {
            var response = await Open(_libraryPath, "");

            Assert.True(response.Success, response.ErrorMessage);
            Assert.Equal(new[] { "Main.cs" }, MainProject.Documents.Select(d => d.Name));
            Assert.Empty(await Errors());
            var miscellaneous = Workspace.CurrentSolution.Projects.Single(p => p.Name == "OmniSharpMiscellaneousFiles.csproj");
            Assert.Contains(miscellaneous.MetadataReferences, r => r.Display == _libraryPath);
        }

        [Fact]
        public async Task A_path_that_does_not_load_is_reported_and_the_workspace_is_still_made()
        {
            var missing = Path.Combine(_folder, "bin", "Missing.dll");

            var response = await Open(_libraryPath, missing);

            Assert.False(response.Success);
            Assert.StartsWith($"Failed to load path {missing} in code analysis.", response.ErrorMessage);
            Assert.Empty(await Errors());
        }

        [Fact]
        public async Task Requests_without_paths_or_project_fail()
        {
            var noPaths = await Open();
            var nullPaths = await Send<RemoveMetadataReferenceRequest, RemoveMetadataReferenceResponse>("/removemetadatareference", new RemoveMetadataReferenceRequest { ProjectName = "Main" });

            Assert.Equal((false, UiPath.Studio.CodedWorkflows.Analyzer.LocalizationResources.ExceptionMessages.OpenProject_NoAssemblyPaths), (noPaths.Success, noPaths.ErrorMessage));
            Assert.Equal((false, null), (nullPaths.Success, nullPaths.ErrorMessage));
        }

        [Fact]
        public async Task References_are_removed_and_added_again_by_path()
        {
            await Open(_libraryPath);

            var removed = await Send<RemoveMetadataReferenceRequest, RemoveMetadataReferenceResponse>("/removemetadatareference",
                new RemoveMetadataReferenceRequest { ProjectName = "Main", AssemblyPaths = new[] { _libraryPath } });
            Assert.True(removed.Success, removed.ErrorMessage);
            Assert.Contains("CS0246", await Errors());

            var added = await Send<AddMetadataReferenceRequest, AddMetadataReferenceResponse>("/addmetadatareference",
                new AddMetadataReferenceRequest { ProjectName = "Main.csproj", AssemblyPaths = new[] { _libraryPath } });
            Assert.True(added.Success, added.ErrorMessage);
            Assert.Empty(await Errors());

            var unknownProject = await Send<AddMetadataReferenceRequest, AddMetadataReferenceResponse>("/addmetadatareference",
                new AddMetadataReferenceRequest { ProjectName = "Other", AssemblyPaths = new[] { _libraryPath } });
            Assert.Equal(string.Format(UiPath.Studio.CodedWorkflows.Analyzer.LocalizationResources.ExceptionMessages.AddAssemblyReference_ProjectNotFound, "Other.csproj"), unknownProject.ErrorMessage);

            var badFile = await Send<AddMetadataReferenceRequest, AddMetadataReferenceResponse>("/addmetadatareference",
                new AddMetadataReferenceRequest { ProjectName = "Main", AssemblyPaths = new[] { Path.Combine(_folder, "Main.cs") } });
            Assert.False(badFile.Success);
            Assert.Contains("Main.cs", badFile.ErrorMessage);
        }

        [Fact]
        public async Task Go_to_definition_finds_source_and_metadata_declarations()
        {
            await Open(_libraryPath);
            var mainPath = Path.Combine(_folder, "Main.cs");

            var (formatLine, formatColumn) = PositionOf(MainCode, "Format(new");
            var local = await Send<GoToDefinitionRequestV2, GoToDefinitionResponseV2>("/goToDefinitionV2",
                new GoToDefinitionRequestV2 { FileName = mainPath, Line = formatLine, Column = formatColumn });
            var inSource = Assert.Single(local.Definitions).Location;
            Assert.Equal((mainPath, 6, 30), (inSource.FileName, inSource.Range.Start.Line, inSource.Range.Start.Column));

            var (helloLine, helloColumn) = PositionOf(MainCode, "Hello()");
            var request = new GoToDefinitionRequestV2 { FileName = mainPath, Line = helloLine, Column = helloColumn, WantMetadata = true };
            var external = Assert.Single((await Send<GoToDefinitionRequestV2, GoToDefinitionResponseV2>("/goToDefinitionV2", request)).Definitions);
            Assert.Equal("$metadata$/Project/Main/Assembly/Lib/Symbol/Lib/Greeter.cs", external.Location.FileName);
            Assert.Equal(("Lib", "Lib.Greeter", "Main.csproj"), (external.MetadataSource.AssemblyName, external.MetadataSource.TypeName, external.MetadataSource.ProjectName));
            var generated = (await Workspace.GetDocument(external.Location.FileName).GetTextAsync()).Lines[external.Location.Range.Start.Line].ToString();
            Assert.Equal("public string Hello();", generated.Trim());

            var withoutMetadata = new GoToDefinitionRequestV2 { FileName = mainPath, Line = helloLine, Column = helloColumn };
            Assert.Empty((await Send<GoToDefinitionRequestV2, GoToDefinitionResponseV2>("/goToDefinitionV2", withoutMetadata)).Definitions);
        }

        [Fact]
        public async Task Code_files_created_changed_and_deleted_on_disk_follow_into_the_workspace()
        {
            await Open(_libraryPath);
            var otherPath = Path.Combine(_folder, "Other.cs");

            await WriteUntilSeen(otherPath, "class Other { }");
            await WriteUntilSeen(otherPath, "class Other { int x; }");

            File.Delete(otherPath);
            await Until(() => Workspace.GetDocument(otherPath) == null);
            Assert.Single(MainProject.Documents);
        }

        /// <summary>
        /// The watcher pauses while it updates a document, so a write that lands in that pause is
        /// only seen with the next one: the text is written again until the workspace has it.
        /// </summary>
        private async Task WriteUntilSeen(string path, string text)
        {
            for (var i = 0; i < 20 && Workspace.GetDocument(path)?.GetTextAsync().Result.ToString() != text; i++)
            {
                File.WriteAllText(path, text);
                await Task.Delay(250);
            }

            Assert.Equal(text, Workspace.GetDocument(path)?.GetTextAsync().Result.ToString());
        }

        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
            {
                await Task.Delay(50);
            }

            Assert.True(condition());
        }
    }
}
