/*
 * Transient application service contract that returns a paged OData query result of login attempts
 * for one user id, with query options typed to UserLoginAttemptDto and a long key.
 */
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.UserLoginAttempts;
using UiPath.Orchestrator.Application.OData;
using Abp.Application.Services;
using Abp.Dependency;

namespace UiPath.Orchestrator.Application.Interfaces
{
    public interface IUserLoginAttemptsService : IApplicationService, ITransientDependency
    {
        Task<QueryResult<UserLoginAttemptDto>> FindAllByUserIdAsync(long userId, IQueryOptions<UserLoginAttemptDto, long> queryOptions);
    }
}
