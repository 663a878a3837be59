/*
 * Maps a name to a domain string through a single Resolve call.
 */
namespace UiPath.Orchestrator.Core.DirectoryService
{
    public interface IDomainResolver
    {
        string Resolve(string name);
    }
}
