/*
 * Finds the coded (.cs) test cases and entry-point workflows registered in the current workflow
 * project. For each test case, it parses the file with Roslyn to list the workflow paths it runs.
 * GetAllCodedWorkflowFilesInternal splits the project's .cs files into entry points and test
 * cases, and GetAllCodedFiles turns both sets into absolute paths unless asked otherwise.
 * GetInvokedCodedWorkflowsByTestCase walks the test-case set, finds a public TestCase method and
 * hands it to FindWorkflowInvocations. Every method rereads the current project from the project
 * service, so results follow whichever project is open at call time.
 */
using System.IO.Abstractions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.TestExplorer.FileTree.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;

namespace UiPath.Studio.Plugin.TestExplorer.FileTree.Services;

internal class CodedWorkflowDiscoveryService : ICodedWorkflowDiscoveryService
{
    private readonly IProjectService _projectService;
    private readonly IFileSystem _fileSystem;

    public CodedWorkflowDiscoveryService(
        IProjectService projectService,
        IFileSystem fileSystem)
    {
        _projectService = projectService;
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// This method is used to get the invoked coded workflows by test case.
    /// </summary>
    /// <param name="queriedFiles">Optional coded class filter.</param>
    /// <returns>Dictionary with the key values pairs <test_case_files, invoked_coded_workflow></returns>
    public Dictionary<string, HashSet<string>> GetInvokedCodedWorkflowsByTestCase(IReadOnlyCollection<string> queriedFiles = null)
    {
        var result = new Dictionary<string, HashSet<string>>();
        // A null filter becomes an empty one, and an empty filter means no filtering rather than
        // matching nothing.
        queriedFiles ??= Enumerable.Empty<string>().ToList().AsReadOnly();

        if (_projectService.CurrentProject is not IWorkflowProjectModel project)
        {
            return result;
        }

        try
        {
            // The second set from GetAllCodedFiles holds the test-case files as absolute paths, so
            // queried files must also be absolute and spelled identically to survive the
            // intersection below.
            var (_, allCodedWorkflowsFiles) = GetAllCodedFiles();
            if (queriedFiles.Count > 0)
            {
                allCodedWorkflowsFiles.IntersectWith(queriedFiles.ToHashSet());
            }

            foreach (var file in allCodedWorkflowsFiles ?? Enumerable.Empty<string>().ToHashSet())
            {
                var tree = CSharpSyntaxTree.ParseText(_fileSystem.File.ReadAllText(file));
                var rootNode = tree.GetRoot();
                // A file counts only if some class in it is public; files with no public class are
                // skipped before any method is examined.
                var isCodedClass = rootNode
                    .DescendantNodes()
                    .OfType<ClassDeclarationSyntax>()
                    .FirstOrDefault(m => m.Modifiers.Any(SyntaxKind.PublicKeyword)) is { } codedClass;

                if (!isCodedClass)
                {
                    continue;
                }

                // Only the first public method carrying TestCase or TestCaseAttribute is used, and
                // the search covers every class in the file, not only the public class found
                // above.
                var codedMethodWithAttribute = rootNode
                    .DescendantNodes()
                    .OfType<MethodDeclarationSyntax>()
                    .FirstOrDefault(m => m.Modifiers.Any(SyntaxKind.PublicKeyword)
                        && m.AttributeLists
                        .SelectMany(al => al.Attributes)
                        .Any(attr => IsAttributeEqual(attr.Name.ToString(), "TestCase")));

                if (codedMethodWithAttribute is null)
                    continue;

                var invokedInCode = FindWorkflowInvocations(codedMethodWithAttribute);
                // Keys are made relative to the project directory, while the invoked paths keep
                // the literal text written in code; repeated literals collapse into one HashSet
                // entry.
                result.Add(file.MakeRelative(project.Directory, false), invokedInCode.ToHashSet());
            }
        }
        catch (Exception e)
        {
            // Any exception, such as a file that cannot be read, is traced and ends the loop; test
            // cases already processed stay in the returned dictionary.
            e.Trace();
        }

        return result;
    }

    /// <summary>
    /// This method is used to get all coded workflows specified in the project.json
    /// </summary>
    /// <param name="asRelativePath">Bool specifying whether the path should be as relative.</param>
    /// <returns>IEnumerable of all coded workflow files.</returns>
    public IEnumerable<string> GetAllCodedWorkflowFiles(bool asRelativePath = false)
    {
        // The first element is the set of .cs entry points that are not test cases, so test-case
        // files are excluded from this result.
        var (codedTestCase, _) = GetAllCodedFiles(asRelativePath);
        return codedTestCase;
    }

#pragma warning disable SA1515 // Single-line comment should be preceded by blank line
    /// <summary>
    /// Returns (coded entry points that are not test cases, coded test cases). Both are null when
    /// no workflow project is open. Both keep the project's stored paths when asRelativePath is
    /// true and are made absolute against the project directory otherwise.
    /// </summary>
    protected (HashSet<string>, HashSet<string>) GetAllCodedFiles(bool asRelativePath = false)
    {
        var currentProject = _projectService.CurrentProject as IWorkflowProjectModel;
        if (currentProject is null)
        {
            return (null, null);
        }

        var (codedTestCase, codedWorkflows) = GetAllCodedWorkflowFilesInternal();

        if (asRelativePath)
        {
            return (codedTestCase, codedWorkflows);
        }

        return (
            codedTestCase.Select(x => x.MakeAbsolute(currentProject.Directory)).ToHashSet(),
            codedWorkflows.Select(x => x.MakeAbsolute(currentProject.Directory)).ToHashSet());
    }
#pragma warning restore SA1515 // Single-line comment should be preceded by blank line

    /// <summary>
    /// Collects the first argument of each direct RunWorkflow or RunWorkflowAsync call inside the
    /// method's block body, in source order. Calls through a member access such as
    /// obj.RunWorkflow(...), non-literal arguments such as variables, and expression-bodied methods
    /// contribute nothing.
    /// </summary>
    private List<string> FindWorkflowInvocations(MethodDeclarationSyntax methodSyntax)
    {
        var result = new List<string>();
        var methodBody = methodSyntax?.Body;
        if (methodBody is null || _projectService.CurrentProject is not IWorkflowProjectModel project)
        {
            return result;
        }

        foreach (var node in methodBody.DescendantNodes())
        {
            if (node is not InvocationExpressionSyntax invocation)
            {
                continue;
            }

            if (invocation.Expression is not IdentifierNameSyntax identifier)
            {
                continue;
            }

            if (identifier.Identifier.Text != "RunWorkflow" &&
                identifier.Identifier.Text != "RunWorkflowAsync")
            {
                continue;
            }

            var firstArgument = invocation.ArgumentList.Arguments.FirstOrDefault();
            if (firstArgument is not null && firstArgument.Expression is LiteralExpressionSyntax literal)
            {
                // ValueText is the literal's content without its quotes or escape sequences.
                var relativePath = literal.Token.ValueText;
                result.Add(relativePath);
            }
        }

        return result;
    }

    /// <summary>
    /// Test cases are the .cs files among the project's TestCaseFileInfo entries, and entry points
    /// are the .cs entry-point paths not in that set, so a file that is both lands only in the
    /// test-case set. Returns two empty sets when no workflow project is open.
    /// </summary>
    private (HashSet<string>, HashSet<string>) GetAllCodedWorkflowFilesInternal()
    {
        if (_projectService.CurrentProject is IWorkflowProjectModel project)
        {
            var codedTestCase = project.GetAllFileInfo<UiPath.Project.ProjectData.Metadata.TestCaseFileInfo>()
                .Where(x => x.FileName.HasExtension(".cs")).Select(x => x.FileName).ToHashSet();

            return (project.InternalProject.EntryPoints
                    .Where(x => x.FilePath.HasExtension(".cs") && !codedTestCase.Contains(x.FilePath))
                    .Select(x => x.FilePath).ToHashSet(),
                codedTestCase);
        }

        return (Enumerable.Empty<string>().ToHashSet(), Enumerable.Empty<string>().ToHashSet());
    }

    /// <summary>
    /// Compares the attribute name exactly as written, with or without the Attribute suffix:
    /// TestCase and TestCaseAttribute match, but a namespace-qualified name such as
    /// Testing.TestCase does not.
    /// </summary>
    private static bool IsAttributeEqual(string fullyQualifiedAttributeName, string oldAttrbutteName) => fullyQualifiedAttributeName == oldAttrbutteName || fullyQualifiedAttributeName == oldAttrbutteName + "Attribute";
}
