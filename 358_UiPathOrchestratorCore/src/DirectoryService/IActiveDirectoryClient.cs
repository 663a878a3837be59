/*
 * Looks up machines in a directory domain, by identifier or by name, and exposes the default
 * domain.
 */
namespace UiPath.Orchestrator.Core.DirectoryService
{
    public interface IActiveDirectoryClient
    {
        DomainDto DefaultDomain { get; }

        DirectoryMachineDto GetMachineByIdentifier(string domain, string identifier);

        DirectoryMachineDto GetMachineByName(string domain, string name);
    }
}
