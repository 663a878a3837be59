using UiPath.Orchestrator.Application.Dto.Package;

namespace UiPath.Orchestrator.Application.Interfaces
{
    /// <summary>
    /// The packages service of the libraries feeds.
    /// </summary>
    public interface ILibraryPackagesService : IPackagesService<LibraryDto>
    {
    }
}
