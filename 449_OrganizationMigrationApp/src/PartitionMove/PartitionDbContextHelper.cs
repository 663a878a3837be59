namespace UiPath.IdentityServer.PartitionMove;

/// <summary>
/// Builds the three identity contexts (application, configuration store, persisted grants) for a
/// connection string, as the merge's helper does; the methods stay virtual for tests.
/// </summary>
public class PartitionDbContextHelper : UiPath.IdentityServer.PartitionMerge.PartitionDbContextHelper
{
}
