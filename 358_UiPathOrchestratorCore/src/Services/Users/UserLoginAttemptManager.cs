using Abp.Authorization.Users;
using UiPath.Orchestrator.Core.Interfaces.Repositories;

namespace UiPath.Orchestrator.Core.Services.Users
{
    /// <summary>
    /// The recorded sign-in attempts of the orchestrator's own users.
    /// </summary>
    public class UserLoginAttemptManager : EntityManager<UserLoginAttempt>
    {
        public UserLoginAttemptManager(IUiPathRepository<UserLoginAttempt> repository) : base(repository)
        {
        }
    }
}
