using UiPath.IdentityServer.PartitionMove;

namespace UiPath.PartitionMove.Extensions;

/// <summary>
/// Hands the move settings to the partition move library in the shapes its replicator and cleaner
/// take.
/// </summary>
public static class WorkerAppSettingsExtensions
{
    public static ISet<string> GetExcludedTables(this WorkerAppSettings settings)
        => new HashSet<string>(settings.ExcludedTables ?? new List<string>(), StringComparer.OrdinalIgnoreCase);

    public static IDictionary<string, IList<string>> GetExcludedColumns(this WorkerAppSettings settings)
        => (settings.ExcludedColumns ?? new Dictionary<string, List<string>>())
            .ToDictionary(x => x.Key, x => (IList<string>)x.Value, StringComparer.OrdinalIgnoreCase);

    public static IDictionary<string, string> GetPartitionIdColumns(this WorkerAppSettings settings)
        => new Dictionary<string, string>(settings.PartitionIdColumns ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
}
