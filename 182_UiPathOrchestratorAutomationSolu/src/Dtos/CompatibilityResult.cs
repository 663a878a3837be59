/*
 * Result of a compatibility check that holds either a checksum on success or a reason on failure.
 */
namespace UiPath.Orchestrator.AutomationSolutions.Dtos;

public class CompatibilityResult
{
    private CompatibilityResult(string checksum, bool success, string reason)
    {
        CompatibilityChecksum = checksum;
        Success = success;
        Reason = reason;
    }

    public string CompatibilityChecksum { get; }
    public bool Success { get; }
    public string Reason { get; }

    /// <summary>
    /// Built only through Ok and Error, so a success never carries a reason and a failure never
    /// carries a checksum.
    /// </summary>
    public static CompatibilityResult Ok(string checksum) => new(checksum, true, null);
    public static CompatibilityResult Error(string reason) => new(null, false, reason);
}
