/*
 * Gathers an operation's outcome: an error code that decides success, lists of tool command
 * results grouped by id, and NuGet packages grouped by project id. A failing tool result sets the
 * code and message only while the operation still counts as successful, so the first failure is
 * the one reported.
 */
using System.Text.Json.Serialization;
using UiPath.Solution.Common.Commands;

namespace UiPath.Solution.Common.Models;

public record OperationResult
{
    private readonly Dictionary<string, List<NugetPackage>> _packagesDictionary = new();
    public int ErrorCode { get; set; }
    public string Message { get; set; }
    
    [JsonIgnore]
    public Exception Exception { get; set; }
    
    /// <summary>
    /// Zero means success; any other code, including 200 from WithException, means failure.
    /// </summary>
    public bool Success => ErrorCode == 0;
    public Dictionary<string, List<CommandResult>> ToolResults { get; set; } = new();
    public IReadOnlyDictionary<string, List<NugetPackage>> PackagesDictionary => _packagesDictionary;
    /// <summary>
    /// Builds a new flat list across all project ids on every read.
    /// </summary>
    public IReadOnlyCollection<NugetPackage> Packages => PackagesDictionary.Values.SelectMany(p => p).ToList();

    public OperationResult WithException(Exception ex)
    {
        ErrorCode = 200;
        Message = ex.Message;
        Exception = ex;
        return this;
    }
    
    public void AddToolResult(CommandResult toolResult, string id)
    {
        if (ToolResults.ContainsKey(id))
        {
            ToolResults[id].Add(toolResult);
        }
        else
        {
            ToolResults.Add(id, [toolResult]);
        }

        // Tool A failing with 3, then tool B with 5, leaves ErrorCode at 3.
        if (Success && !toolResult.Success)
        {
            ErrorCode = toolResult.ErrorCode;
            Message = string.IsNullOrEmpty(toolResult.Message)
                ? $"{toolResult.ToolId} failed, but did not provide a reason"
                : toolResult.Message;
        }
    }
    
    public void SetPackage(NugetPackage package)
    {
        // The "_" key leaves this one package as the only entry in Packages.
        _packagesDictionary.Clear();
        AddPackage(package, "_");
    }

    public void AddPackage(NugetPackage package, string projectId)
    {
        if (PackagesDictionary.ContainsKey(projectId))
        {
            // The read-only view returns the stored list itself, so this adds to the kept list.
            PackagesDictionary[projectId].Add(package);
        }
        else
        {
            _packagesDictionary[projectId] = [package];
        }
    }
}
