/*
 * Read-only name filter, paging and sort settings for the ML skill listing calls.
 */
namespace UiPath.Orchestrator.AiFabric
{
    public interface IAiFabricQueryOptions
    {
        string Name { get; }
        int? PageNum { get; }
        int? PageSize { get; }
        string SortBy { get; }
        string SortOrder { get; }
    }
}
