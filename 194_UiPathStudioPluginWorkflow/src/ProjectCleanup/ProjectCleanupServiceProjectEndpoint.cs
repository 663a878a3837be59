/*
 * Runs project cleanup on the project-process side of the IPC pair. CleanupProject receives
 * workflow paths from the shell and builds one cleaner per file: the designer-based cleaner when a
 * designer is open for that path, the file-based one otherwise. It runs all cleaners in parallel
 * and returns the cleanup performance log as text. The log is started on each call and reset once
 * its text has been read.
 */
using System.Linq;
using System.Reflection;
using System.Text;

using UiPath.Studio.Ipc.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Project.Client.Ipc.Services;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup;

internal class ProjectCleanupServiceProjectEndpoint : TwoWayProjectEndpointBase<IProjectCleanupServiceShellEndpoint>, IProjectCleanupServiceProjectEndpoint
{
    private readonly IAssemblyContainer _assemblyContainer;
    private readonly IPerformanceLog _performanceLog;
    private readonly IDesignerRepository _designerRepository;
    private readonly Func<string, IReadOnlyCollection<Assembly>, IClosedFileCleaner> _closedFileCleanerFactory;
    private readonly Func<string, IReadOnlyCollection<Assembly>, IWorkflowDesigner, IClosedFileCleaner> _designerOpenedFileCleanerFactory;

    public ProjectCleanupServiceProjectEndpoint(
        IAssemblyContainer assemblyContainer,
        IDesignerRepository designerRepository,
        IPerformanceLog performanceLog,
        Func<string, IReadOnlyCollection<Assembly>, IClosedFileCleaner> closedFileCleanerFactory,
        Func<string, IReadOnlyCollection<Assembly>, IWorkflowDesigner, IClosedFileCleaner> designerOpenedFileCleanerFactory)
    {
        _assemblyContainer = assemblyContainer;
        _designerRepository = designerRepository;
        _performanceLog = performanceLog;
        _closedFileCleanerFactory = closedFileCleanerFactory;
        _designerOpenedFileCleanerFactory = designerOpenedFileCleanerFactory;
    }

    public async Task<string> CleanupProject(IReadOnlyCollection<string> workflowFilePaths, IpcCancellationToken ict)
    {
        _performanceLog.GetLog(ProjectCleanupConstants.ProjectCleanupPerformanceLog).Start();

        _performanceLog.GetLog(ProjectCleanupConstants.ProjectCleanupPerformanceLog).AddEvent(null, false, nameof(CleanupProject));
        using var duration = _performanceLog.GetLog(ProjectCleanupConstants.ProjectCleanupPerformanceLog).TrackInterval($"Workflows count: {workflowFilePaths.Count}", nameof(CleanupProject));

        // The activities assemblies are read once and shared by every cleaner of this run.
        var acitivtiesAssemblies = _assemblyContainer.GetActivitiesAssemblies().ToList();
        var fileCleaners = new List<IFileCleaner>();

        // Cleaners are created one after another, so every designer lookup finishes before any
        // parallel work starts.
        foreach (var relativeFilePath in workflowFilePaths)
        {
            fileCleaners.Add(CreateFileCleaner(relativeFilePath, acitivtiesAssemblies));
        }

        // Each cleaner holds its own builder and lists, so files are cleaned concurrently;
        // Parallel.ForEach returns only after all have finished, and exceptions thrown by cleaners
        // surface as an AggregateException.
        Parallel.ForEach(fileCleaners, (fileCleaner, _, _) => fileCleaner.CleanupFile());

        return GetPerformanceLog();
    }

    private IFileCleaner CreateFileCleaner(string relativeFilePath, IReadOnlyCollection<Assembly> activitiesAssemblies)
    {
        var workflowDesigner = _designerRepository.GetDesignerByFilePath(relativeFilePath);
        if(workflowDesigner != null)
            return _designerOpenedFileCleanerFactory(relativeFilePath, activitiesAssemblies, workflowDesigner);

        return _closedFileCleanerFactory(relativeFilePath, activitiesAssemblies);
    }

    private string GetPerformanceLog()
    {
        var performanceLog = _performanceLog.GetLog(ProjectCleanupConstants.ProjectCleanupPerformanceLog);
        var log = new StringBuilder();
        log.AppendLine();
        // Writes a blank line, the log name with its duration in seconds, then the recorded
        // events; the reset afterwards clears them for the next run.
        log.AppendLine($"{performanceLog.Name}: {performanceLog.Duration} s");
        log.AppendLine(performanceLog.Events);
        performanceLog.Reset();

        return log.ToString();
    }
}
