/*
 * Creates a coded (.cs) test case in the project directory from a manual test case node, either as
 * a template filled with the manual steps or with the steps also sent to code generation. A public
 * entry point picks the mode, with the default mode chosen by two profile flags. GenerateTestCase
 * checks editability and manual-test data, then fetches the steps from the test manager and routes
 * by template id to the simple or generated variant. It then raises OnTestCaseGenerated and
 * finally links the new file back to the manual test. File names come from the node name, made
 * unique against existing .cs files in the project directory.
 */
using System.IO.Abstractions;
using Microsoft.IdentityModel.Tokens;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Shared.Threading;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.TestExplorer.FileTree.Models;
using UiPath.Studio.Plugin.TestExplorer.Shared.Events.Interfaces;
using UiPath.Studio.Plugin.TestManagement.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.Plugin.TestExplorer.Generation.Services;

internal class TestCaseGenerationService : ITestCaseGenerationService, ITestExplorerGeneratedTestNotifier
{
    /// <summary>
    /// Template ids passed to the template service; the two FromManual ids also select the branch
    /// in GenerateTestCaseBasedOnId.
    /// </summary>
    public const string NewCodedTestCaseTemplateId = "uipath.codedworkflows.testcase";
    public const string NewCodedTestCaseFromManualId = "uipath.codedworkflows.testcasefrommanual";
    public const string GenerateCodedTestCaseFromManualId = "uipath.codedworkflows.generatedtestcasefrommanual";
    public const string CodedWorkflowFactoryId = "{2823AC5E-E0CC-457D-95AE-6A67B27DC2B1}";

    private readonly IDocumentService _documentService;
    private readonly IApplicationStateService _applicationStateService;
    private readonly IProjectService _projectService;
    private readonly ITemplateService _templateService;
    private readonly UiPath.Studio.Contracts.Profile.IProfile _profile;
    private readonly ICodeGenerationServiceShellService _codeGenerationService;
    private readonly IFileSystem _fileSystem;
    /// <summary>
    /// A factory rather than an instance, so the test manager service is resolved at each call,
    /// twice per generation here.
    /// </summary>
    private readonly Func<ITestManagerService> _testManagerServiceProvider;

    /// <summary>
    /// Raised after the file is created and saved and before it is linked to the manual test, with
    /// the source node as argument.
    /// </summary>
    public event AsyncEventHandler<ITestExplorerNode> OnTestCaseGenerated;

    public TestCaseGenerationService(
        IDocumentService documentService,
        IApplicationStateService applicationStateService,
        IProjectService projectService,
        ITemplateService templateService,
        Func<ITestManagerService> testManagerServiceProvider,
        UiPath.Studio.Contracts.Profile.IProfile profile,
        ICodeGenerationServiceShellService codeGenerationService,
        IFileSystem fileSystem)
    {
        _documentService = documentService;
        _applicationStateService = applicationStateService;
        _projectService = projectService;
        _templateService = templateService;
        _profile = profile;
        _codeGenerationService = codeGenerationService;
        _fileSystem = fileSystem;
        _testManagerServiceProvider = testManagerServiceProvider;
    }

    public async Task CreateGeneratedDefaultCodedTestCase(ITestExplorerNode item)
    {
        // Code generation runs only when both flags are on; with either one off, the file gets
        // only the template's rendering of the steps.
        if (_profile.GetFlag("EnableGenerativeAI") && _profile.GetFlag("EnableGenerateCode"))
        {
            await CreateCodedTestCaseWithGenerativeAI(item);
            return;
        }

        await CreateCodedTestCaseOnlyWithComments(item);
    }

    public async Task CreateCodedTestCaseOnlyWithComments(ITestExplorerNode item)
    {
        await GenerateTestCase(NewCodedTestCaseFromManualId, item);
    }

    public async Task CreateCodedTestCaseWithGenerativeAI(ITestExplorerNode item)
    {
        await GenerateTestCase(GenerateCodedTestCaseFromManualId, item);
    }

    private async Task GenerateTestCase(string id, ITestExplorerNode item)
    {
        // Returns silently when the project is not editable or the node has no manual test case,
        // so no file, event or link is produced.
        if (!_applicationStateService.CanEditProject())
        {
            return;
        }

        if (item.ManualTestCaseInfo == null)
        {
            return;
        }

        var steps = await _testManagerServiceProvider().GetManualTestSteps(item.ManualTestCaseInfo.ProjectId, item.ManualTestCaseInfo.Id);
        var testCasePath = await GenerateTestCaseBasedOnId(id, item, steps);

        // Both calls use the path as returned, which is an empty string when no document was
        // created.
        await AsyncEventInvoker.SafeInvokeAsync(OnTestCaseGenerated, this, item);
        await _testManagerServiceProvider().LinkManualTestIssue(testCasePath, item.ManualTestCaseInfo.ProjectId, item.ManualTestCaseInfo.Id);
    }

    private Task<string> GenerateTestCaseBasedOnId(string id, ITestExplorerNode item, IEnumerable<string> steps)
    {
        switch (id)
        {
            case NewCodedTestCaseFromManualId:
                return GenerateSimpleTestCase(item, steps);
            case GenerateCodedTestCaseFromManualId:
                return GenerateWithAutopilotTestCase(item, steps);
            // Any other id falls back to the simple, template-only variant.
            default:
                return GenerateSimpleTestCase(item, steps);
        }
    }

    private async Task<string> GenerateWithAutopilotTestCase(ITestExplorerNode item, IEnumerable<string> steps)
    {
        // The template itself receives the steps, and code generation below adds code to the saved
        // file.
        var testCasePath = await CreateTestCaseFromTemplateId(GenerateCodedTestCaseFromManualId, item, steps);
        if (testCasePath.IsNullOrEmpty())
        {
            return string.Empty;
        }

        // With no steps there is no prompt to send, so the file stays as the template produced it.
        if (!steps.IsNullOrEmpty())
        {
            // Reads the saved file back from disk, which is why CreateTestCaseFromTemplateId saves
            // before returning the path.
            var tree = Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(_fileSystem.File.ReadAllText(testCasePath));
            // Line and Offset both point just inside the body of the first method whose name
            // contains Execute. The prompt is the steps joined by newlines, so ["Open app", "Log
            // in"] becomes two lines.
            var options = new CodeGenerationOptions
            {
                FilePath = testCasePath,
                Line = LineToInsertGeneratedCode(tree),
                PromptText = CreateQueryString(steps),
                Source = CodeGenerationRequestSource.TestCaseGeneration,
                Offset = InsertionLineOffset(tree)
            };
            await _codeGenerationService.GenerateCode(options);
        }

        return testCasePath;
    }

    private int LineToInsertGeneratedCode(Microsoft.CodeAnalysis.SyntaxTree syntaxTree)
    {
        var tree = syntaxTree.GetRoot();
        var classDeclaration = tree
            .DescendantNodes()
            .OfType<Microsoft.CodeAnalysis.CSharp.Syntax.MethodDeclarationSyntax>()
            .FirstOrDefault(m => m.Identifier.ToString().Contains("Execute"));

        if (classDeclaration is not null)
            return tree.SyntaxTree.GetLineSpan(classDeclaration.Body?.Span ?? new Microsoft.CodeAnalysis.Text.TextSpan()).StartLinePosition.Line + 1;
        return 22;
    }

    /// <summary>
    /// Returns the character position right after that same method's opening brace, so a brace at
    /// position 530 gives 531. Returns -1 when there is no such method or it has no block body.
    /// </summary>
    private int InsertionLineOffset(Microsoft.CodeAnalysis.SyntaxTree syntaxTree)
    {
        var lineSpan = syntaxTree
            .GetRoot()
            .DescendantNodes()
            .OfType<Microsoft.CodeAnalysis.CSharp.Syntax.MethodDeclarationSyntax>()
            .FirstOrDefault(m => m.Identifier.ToString().Contains("Execute"))?.Body?.OpenBraceToken.Span.Start + 1;

        return lineSpan ?? -1;
    }

    private async Task<string> GenerateSimpleTestCase(ITestExplorerNode item, IEnumerable<string> steps)
    {
        var testCasePath = await CreateTestCaseFromTemplateId(NewCodedTestCaseFromManualId, item, steps);
        if (testCasePath.IsNullOrEmpty())
        {
            return string.Empty;
        }

        return testCasePath;
    }

    /// <summary>
    /// Only templates implementing INewTestCaseFromManualTemplate receive the steps; other
    /// templates are returned as fetched.
    /// </summary>
    private IDocumentTemplate GetTemplateBasedOnId(string id, IEnumerable<string> steps = null)
    {
        var template = _templateService.GetTemplate<IDocumentTemplate>(id);
        if (template is Workflow.Testing.Contracts.Document.INewTestCaseFromManualTemplate manualTemplate)
        {
            manualTemplate.Steps = steps;
        }

        return template;
    }

    /// <summary>
    /// The destination is set before CreateNewAsync so the document is created at the unique path;
    /// a null document yields an empty string and nothing is saved.
    /// </summary>
    private async Task<string> CreateTestCaseFromTemplateId(string id, ITestExplorerNode item, IEnumerable<string> steps)
    {
        var template = GetTemplateBasedOnId(id, steps);
        var destination = GenerateFileName(item.Name);
        template.Destination = destination;

        var testCase = await _documentService.CreateNewAsync(template);
        if (testCase == null)
        {
            return string.Empty;
        }

        await _documentService.SaveAsync(testCase);
        return testCase.FilePath;
    }

    /// <summary>
    /// Both helpers throw NotSupportedException instead of returning null when no workflow project
    /// is open, so file naming fails outside such a project.
    /// </summary>
    private IWorkflowProject CurrentProject() => CurrentProjectModel()?.InternalProject ?? throw new NotSupportedException();

    private IWorkflowProjectModel CurrentProjectModel() => _projectService.CurrentProject as IWorkflowProjectModel ?? throw new NotSupportedException();

    private static string CreateQueryString(IEnumerable<string> steps)
    {
        return string.Join(Environment.NewLine, steps);
    }

    /// <summary>
    /// Builds the project directory joined with a unique name plus .cs, where uniqueness is checked
    /// only against existing .cs files in that directory.
    /// </summary>
    private string GenerateFileName(string itemName)
    {
        var defaultDir = CurrentProject().ProjectDirectory;
        var defaultName = GetDefaultName(
            defaultDir,
            itemName,
            (workflowPath, name) => CheckFileExists(workflowPath, name, ".cs"));
        return GetFilePath(defaultDir, defaultName, ".cs");
    }

    /// <summary>
    /// Adapts the synchronous existence check to the helper's task-based callback through
    /// Task.FromResult and takes its result with GetResult. Alternative candidates follow the
    /// "{0}_{1}" pattern: the base name, an underscore, then the helper's second value.
    /// </summary>
    private string GetDefaultName(string path, string defaultNameBase, Func<string, string, bool> itemAlreadyExists)
    {
        return DefaultNameHelper.GetDefaultName(
            defaultNameBase,
            defaultName => Task.FromResult(itemAlreadyExists(path, defaultName)),
            () => _fileSystem.Directory.Exists(path),
            "{0}_{1}").GetResult();
    }

    private bool CheckFileExists(string path, string fileName, string extension) => _fileSystem.File.Exists(GetFilePath(path, fileName, extension));

    /// <summary>
    /// Trims both parts before combining, so a file name of "Login " under "C:\Proj" becomes
    /// C:\Proj\Login, with the extension then added by AddExtension.
    /// </summary>
    private string GetFilePath(string location, string fileName, string extension)
    {
        return _fileSystem.Path.Combine(location?.Trim(), fileName?.Trim()).AddExtension(extension);
    }
}
