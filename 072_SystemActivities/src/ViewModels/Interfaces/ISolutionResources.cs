using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform;

namespace System.Activities.ViewModels.Interfaces;

/// <summary>
/// Provides access to solution resources information and content.
/// </summary>
public interface ISolutionResources
{
    /// <summary>
    /// Gets resource information, including text content, based on the specified kind. Text content is available for resource kind processes.
    /// </summary>
    /// <param name="pageSize">Results per page. Min is 1, max is 100, default is 100.</param>
    /// <param name="pageCursor">Cursor for pagination. It is optional. Contains information for fetching the next results page.</param>
    /// <param name="kind">Resource key prefix. It is optional. For example, the processes prefix represents the resource kind, and the value is contained in mydir/processes, mydir/processes/myfile.xaml.</param>
    /// <param name="type">Resource types. It is optional. The following options are available: all, processes, activities, libraries, flowcharts, webs, htmls, files, and apps. The default value is all. Multiple values can be set.</param>
    /// <param name="searchTerm">A string used to search resources. The search employs a "contains" strategy.</param>
    /// <returns>A <see cref="Task{TResult}"/> representing the asynchronous result of fetching resources, parsed into a SolutionResourceListDto.</returns>
    Task<SolutionResourceListDto> GetResourcesAsync(CancellationToken cancellationToken, int pageSize = 100, string pageCursor = null, string kind = null, string[] type = null, string searchTerm = null);
    
    /// <summary>
    /// Returns the resource configuration. It is valid only for solution-based files.
    /// </summary>
    Task<SolutionResourceConfigurationDto> GetResourceConfigurationAsync(string resourceKey, CancellationToken cancellationToken);

    /// <summary>
    /// Returns the debug configuration for the resource. It is valid only for solution-based files.
    /// </summary>
    Task<SolutionResourceDebugReferenceResponseDto> GetResourceDebugReferenceAsync(string resourceKey, CancellationToken cancellationToken);

    /// <summary>
    /// Returns the key for the debug configuration associated with the resource. Use this method only after invoking GetResourceConfigurationAsync, as it relies on the debugReferenceKey from the retrieved configuration.
    /// </summary>
    Task<string> GetResourceDebugReferenceKeyAsync(string resourceKey, CancellationToken cancellationToken);

    /// <summary>
    /// Returns the text file of a specified resource.
    /// </summary>
    Task<SolutionResourceFileDto> GetDownloadFileAsync(string resourceKey, CancellationToken cancellationToken);

    /// <summary>
    /// Forces a synchronization of solution resources before retrieving the configuration. It is valid only for solution-based files.
    /// </summary>
    Task<SolutionResourceConfigurationDto> SyncResourceConfigurationAsync(string resourceKey, CancellationToken cancellationToken) => throw InterfaceExtensions
        .FeatureNotImplementedException(MethodBase.GetCurrentMethod(), "SolutionResourcesServiceV2");
}

/// <summary>
/// Holds the debug reference as raw JSON text, left for the caller to parse.
/// </summary>
public class SolutionResourceDebugReferenceResponseDto
{
    public string DebugReferenceJson { get; set; }
}

/// <summary>
/// Holds the configuration as raw JSON text, left for the caller to parse.
/// </summary>
public class SolutionResourceConfigurationDto
{
    public string ConfigurationJson { get; set; }
}

/// <summary>
/// One page of resources as raw JSON text, which includes any cursor for the next page.
/// </summary>
public class SolutionResourceListDto
{
    public string SolutionResourceListJson { get; set; }
}

/// <summary>
/// Text content of the downloaded resource.
/// </summary>
public class SolutionResourceFileDto
{
    public string FileContent { get; set; }
}
