/*
 * Acts as a project factory that creates, saves and reloads nothing itself and only redirects
 * opening to the standard studio operations. CanUseReaderResult accepts a read result when it
 * resolves to a project with a non-default TargetFramework, while CanHandleProjectType declines
 * every case. OpenAsync then hands the path over and ends by cancelling. Project file lookup is
 * delegated to the workflow project repository, and open and save share one set of persistence
 * options.
 */
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.LegacyStudio;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using IProject = UiPath.Studio.Contracts.IProject;

namespace UiPath.Studio.Plugin.Workflow.Shell.Project.Factory;

/// <summary>
/// This project factory is to block opening projects, not designed for Studio Web.
/// </summary>
[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
internal class StandardStudioProjectFactory : IReaderAware, IProjectFactory, IFactoryWithRedirect
{
    protected readonly IWorkflowProjectRepository _projectRepository;
    private readonly IStandardStudioOperations _standardStudioService;

    private const string OpenStandardHostId = "A7C2E9F3-68D9-57A8-BA86-62E15839B8E3";
    private const string OpenStandardHostTag = "OpenStandardHost";
    /// <summary>
    /// The same instance is returned by both GetOpenOptions and GetSaveOptions, so both dialogs
    /// filter to project.json files.
    /// </summary>
    private readonly PersistenceOptions OpenWorkflowProjectOptions =
        new()
        {
            FileDescription = LocalizationResources.strings.WorkflowProjectFactory_OpenOptions_FileDescription,
            Filters = new[] {"project.json"}
        };

    public StandardStudioProjectFactory(
        IWorkflowProjectRepository projectRepository,
        IStandardStudioOperations standardStudioService)
    {
        _projectRepository = projectRepository;
        _standardStudioService = standardStudioService;
    }
    
    public string FactoryId => OpenStandardHostId;
    public string Tag => OpenStandardHostTag;

    public bool CanHandleProjectType(ProjectProfile profile, OutputType outputType)
    {
        // Returns false for every profile and output type, whatever the input.
        return false;
    }

    public async Task<bool> CanUseReaderResult(object readResult)
    {
        // A null resolution yields false, and so does a project whose TargetFramework still holds
        // its default value.
        var projectJson = BaseWorkflowProjectFactory.ResolveProject(readResult);
        return projectJson is not null && projectJson.TargetFramework != default;
    }

    public Task CloseProject()
    {
        return Task.CompletedTask;
    }

    public PersistenceOptions GetOpenOptions()
    {
        return OpenWorkflowProjectOptions;
    }

    public PersistenceOptions GetSaveOptions(IProject doc)
    {
        return OpenWorkflowProjectOptions;
    }

    public string LookupProjectFile(string startPath, bool searchRecursively)
    {
        return _projectRepository.LookupProjectFile(startPath, searchRecursively);
    }

    /// <summary>
    /// The members that add assemblies, create, initialize, reload or save all throw
    /// NotSupportedException, because this factory only redirects opening.
    /// </summary>
    public Task<bool> AddNewAssemblies(string[] assembliesPaths)
    {
        throw new System.NotSupportedException();
    }

    public Task<IProject> CreateNewAsync(IProjectTemplate template)
    {
        throw new System.NotSupportedException();
    }

    public Task InitializeNewProjectAsync(IProject project, IProjectTemplate projectTemplate)
    {
        throw new System.NotSupportedException();
    }

    public Task<IProject> ReloadProject(IProject project, bool reloadFromDisk)
    {
        throw new System.NotSupportedException();
    }

    public Task SaveAsync(IProject item, SaveInformation info)
    {
        throw new System.NotSupportedException();
    }
    
    public async Task<IFactoryOpenResult<IProject>> OpenAsync(string path, IOpenOptions? options = null)
    {
        await _standardStudioService.OpenProjectInStandardStudio(path);
        // No open result is ever returned: the caller gets a cancellation after the handoff
        // completes, and a failing handoff propagates its own exception instead.
        throw new System.OperationCanceledException();
    }
}
