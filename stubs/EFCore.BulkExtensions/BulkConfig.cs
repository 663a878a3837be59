// Stand-in for the bulk-operations library's settings (not served here).
namespace EFCore.BulkExtensions;

public class BulkConfig
{
    /// <summary>
    /// Rows written per round trip.
    /// </summary>
    public int BatchSize { get; set; } = 2000;

    /// <summary>
    /// Seconds a server bulk copy may take; kept for the callers, the stand-in writes through the
    /// context's own commands.
    /// </summary>
    public int? BulkCopyTimeout { get; set; }

    public bool EnableStreaming { get; set; }

    public bool WithHoldlock { get; set; } = true;

    /// <summary>
    /// Properties that updates leave as they are stored.
    /// </summary>
    public List<string> PropertiesToExclude { get; set; }
}
