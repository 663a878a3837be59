using UiPath.Orchestrator.Core.Model.Authentication;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories
{
    /// <summary>
    /// The users' repository.
    /// </summary>
    public interface IUserRepository : IUiPathRepository<UiUser>
    {
    }
}
