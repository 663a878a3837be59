/*
 * Merge output: source-to-target user id mapping, username updates, and both organization ids.
 */
namespace UiPath.IdentityServer.PartitionMerge.Entities;

public class MergeResultDto
{
    public IDictionary<Guid, Guid> SourceUserIdToTargetUserIdDict { get; set; }

    public IDictionary<string, UsernameUpdateDto> UsernameUpdateDict { get; set; }

    public Guid SourceOrganizationId { get; set; }

    public Guid TargetOrganizationId { get; set; }
}
