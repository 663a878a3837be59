/*
 * Declares the merge across a source and a target organization, given a SQL connection string,
 * which returns the user mappings. It also declares a conflict check over lists of source and
 * target organization ids that returns several per-organization collections plus a result flag.
 */
using UiPath.IdentityServer.PartitionMerge.Entities;

namespace UiPath.IdentityServer.PartitionMerge;

public interface IPartitionMerger
{
    Task<MergeResultDto> RunMergeForOrganizationsAsync(Guid sourceOrganizationId, Guid targetOrganizationId, string connectionString, CancellationToken cancellationToken = default);

    (IDictionary<Guid, List<string>>, IDictionary<Guid, IDictionary<string, List<string>>>, IDictionary<Guid, List<string>>, IDictionary<Guid, List<string>>, UiPath.IdentityServer.Common.Constants.CheckUserConflictResult IsUserConflict) CheckIfUsersHaveConflict(string connectionString, List<Guid> sourceOrganizationGuids, List<Guid> targetOrganizationGuids, Serilog.ILogger logger);
}
