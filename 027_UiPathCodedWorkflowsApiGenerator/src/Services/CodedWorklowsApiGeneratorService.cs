/*
 * Drives a full generation run for a set of loaded assemblies. GenerateAsync builds a generator
 * context from the assemblies and resolves the package generator through a locator bound to that
 * context. It writes the generated C# service files and a JSON dump of the method metadata. It
 * then writes one XAML wrapper per method into GeneratedXamls and gathers those files into
 * compiler options. Finally it saves the options to a temporary JSON file and runs the compiler
 * process on it. The steps must stay in this order, because the compiler options list the XAML
 * files that the wrapper step produced.
 */
using System.Activities;
using System.IO.Abstractions;
using System.Reflection;
using System.Runtime.Serialization.Json;
using Microsoft.CodeAnalysis;
using Newtonsoft.Json;
using UiPath.ActivityCompiler.CommandLine.Options;
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;
using UiPath.CodedWorkflowsApiGenerator.Interfaces;
using UiPath.CodedWorkflowsApiGenerator.Options;
using UiPath.CodedWorkflowsApiGenerator.Utils;
using UiPath.Studio.Contracts;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.CodedWorkflowsApiGenerator.Services;

public class CodedWorklowsApiGeneratorService : ICodedWorkflowsApiGeneratorService
{
    private readonly IFileSystem _fileSystem;
    private readonly IServiceLocator _serviceLocator;

    public CodedWorklowsApiGeneratorService(IFileSystem fileSystem, IServiceLocator serviceLocator)
    {
        _fileSystem = fileSystem;
        _serviceLocator = serviceLocator;
    }

    public async Task GenerateAsync(LoggingScope loggingScope, ApiGeneratorOptions apiGeneratorOptions, IDictionary<string, Assembly> assemblies)
    {
        // Only the assembly values go into the context; the dictionary keys are later passed to
        // the compiler as its dependencies.
        var context = new ApiServiceGeneratorContext(assemblies.Values.ToArray());
        // The package generator and the XAML wrapper generator are both resolved from this
        // context-bound locator, so they work from the same context.
        var contextRegister = ServiceRegistry.BuildContextualLocator(_serviceLocator, context);
        var activityPackageApiGenerator = contextRegister.ResolveType<IActivityPackageApiGenerator>();
        var servicesCodeSyntax =
            activityPackageApiGenerator.GenerateServicePackage();

        var serviceMetadata = context.GetMethodsMetadata();

        await WriteApiFilesAsync(context.PackageName, apiGeneratorOptions, servicesCodeSyntax, serviceMetadata);

        var xamlPath = Path.Combine(apiGeneratorOptions.OutputPath, "GeneratedXamls");
        // The wrapper generator is resolved with xamlPath as an extra argument, and the compiler
        // options below read their XAML files from that same path.
        var xamlWrapperGenerator = contextRegister.ResolveType<IActivityXamlWrapperGenerator>(xamlPath);
        foreach (var methodMetadata in serviceMetadata)
        {
            xamlWrapperGenerator.GenerateXamlWrapper(methodMetadata, context.AssemblyName);
        }

        var outputPath = Path.Combine(apiGeneratorOptions.OutputPath, "GeneratedSources");
        _fileSystem.Directory.CreateDirectory(outputPath);

        var commandLineOptions = BuildCommandLineOptionsForCompiler(
            context.PackageName,
            apiGeneratorOptions.PackageVersion,
            xamlPath,
            outputPath,
            assemblies.Keys);

        await RunCompiler(commandLineOptions);
    }

    private async Task RunCompiler(CommandLineOptions commandLineOptions)
    {
        // The compiler process is started from the folder that holds this executing assembly.
        var executablePath = _fileSystem.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        var jsonPath = _fileSystem.Path.Combine(_fileSystem.Path.GetTempPath(), _fileSystem.Path.GetRandomFileName());
        // The using block closes the options file before the process starts, so the compiler reads
        // a complete file. A random temporary name keeps separate runs from sharing a file.
        using (var strm = _fileSystem.File.OpenWrite(jsonPath))
        {
            new DataContractJsonSerializer(typeof(CommandLineOptions)).WriteObject(strm, commandLineOptions);
        }

        await ProcessUtils.RunCompilerProcessAsync(jsonPath, executablePath!);
    }

    private CommandLineOptions BuildCommandLineOptionsForCompiler(string packageName, string packageVersion, string xamlPath, string outputPath, IEnumerable<string> dependencies)
    {
        // EnumerateFiles without a search option lists only the top folder, so files in subfolders
        // such as Errors are not compiled. The suffix match is case-sensitive. The query is lazy,
        // and the directory is read again each time one of the three properties that use it is
        // enumerated.
        var workflowsToCompile = _fileSystem.Directory.EnumerateFiles(xamlPath).Where(f => f.EndsWith(".xaml"));
        var commandLineOptions = new CommandLineOptions
        {
            LibraryName = packageName,
            OutputFolder = outputPath,
            ProjectDirectory = xamlPath,
            Version = packageVersion,
            WorkflowsToCompile = workflowsToCompile,
            GenerateSources = true,
            Dependencies = dependencies,
            CompileExpressions = true,
            DebuggableSources = false,
            PrivateActivities = workflowsToCompile,
            MapperEntries = workflowsToCompile,
            SourceFiles = new string[0],
            EmbedMapperFunction = true,
            UseCompilerV3 = true,
            UICultureCode = "en-US",
        };

        return commandLineOptions;
    }

    private async Task WriteApiFilesAsync(string packageName, ApiGeneratorOptions options,
        Dictionary<string, SyntaxNode> servicesCodeSyntax, IEnumerable<MethodMetadata> serviceMetadata)
    {
        var servicesOutputPath = Path.Combine(options.OutputPath, "Services");
        _fileSystem.Directory.CreateDirectory(servicesOutputPath);

        // The keys are the file names chosen by the package generator, and they are used unchanged
        // as file names in Services.
        foreach (var (className, syntaxNode) in servicesCodeSyntax)
        {
            await WriteServiceFiles(syntaxNode, servicesOutputPath, className);
        }

        await WriteServiceMetadata(serviceMetadata, options.OutputPath, packageName);
    }

    private async Task WriteServiceFiles(SyntaxNode syntax, string directoryName, string fileName)
    {
        // The writer overwrites any existing file. NormalizeWhitespace adds spacing and line
        // breaks, so tokens built through SyntaxFactory without trivia do not run together in the
        // output.
        await using var writer = new StreamWriter(Path.Combine(directoryName, fileName), false);
        syntax.NormalizeWhitespace().WriteTo(writer);
    }

    private async Task WriteServiceMetadata(IEnumerable<MethodMetadata> serviceMetadata, string outputPath,
        string packageName)
    {
        var servicesMetadataOutputPath = Path.Combine(outputPath, "Metadata");
        _fileSystem.Directory.CreateDirectory(servicesMetadataOutputPath);
        await using var writer = new StreamWriter(
            Path.Combine(servicesMetadataOutputPath, ApiPackageUtils.MetadataFileName(packageName)),
            false);
        // The metadata is serialised to a string first and then written raw, so the JSON writer
        // adds no formatting of its own. The two writers are disposed in reverse order of
        // declaration.
        var serviceMetadataJson = JsonConvert.SerializeObject(serviceMetadata);
        using var jsonTextWriter = new JsonTextWriter(writer);
        jsonTextWriter.WriteRaw(serviceMetadataJson);
    }
}
