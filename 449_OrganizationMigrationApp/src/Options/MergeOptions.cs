using CommandLine;

namespace OrganizationMigrationApp.Options;

/// <summary>
/// The "merge" verb: merges source organizations into target organizations of the same identity
/// database, then updates the orchestrator's references to them.
/// </summary>
[Verb("merge", HelpText = "Merge organizations into other organizations of the same identity database.")]
public class MergeOptions
{
    [Option("sourceOrganizations", Required = true, HelpText = "Comma-separated organization IDs to merge.")]
    public string? SourceOrganizations { get; set; }

    [Option("destinationOrganizations", Required = true, HelpText = "Comma-separated organization IDs to merge into, paired by position with the source ones.")]
    public string? DestinationOrganizations { get; set; }

    [Option("destinationIdentityConnectionString", Required = true, HelpText = "Connection string of the identity database holding both organizations.")]
    public string? DestinationIdentityConnectionString { get; set; }

    [Option("sourceOrchestratorConnectionString", Required = true, HelpText = "Connection string of the orchestrator database.")]
    public string? SourceOrchestratorConnectionString { get; set; }

    [Option("continueWithUserConflict", Default = false, HelpText = "Go on without asking when users of the organizations clash.")]
    public bool ContinueWithUserConflict { get; set; }
}
