using Abp.Authorization.Users;
using Abp.Dependency;
using Abp.Domain.Repositories;

namespace UiPath.Core.Interfaces.Repositories
{
    /// <summary>
    /// The log-in attempts that the log-in manager records.
    /// </summary>
    public interface IUserLoginAttemptsRepository : IRepository<UserLoginAttempt, long>, ITransientDependency
    {
    }
}
