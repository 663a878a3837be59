/*
 * Application service that returns one user's login attempts as DTOs for OData-style queries. It
 * filters attempts by user id, projects them to DTOs with the requested expansions, reads both the
 * list and the count from the same query, and then normalizes creation times.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.UserLoginAttempts;
using UiPath.Orchestrator.Application.Extensions;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Services.Users;
using UiPath.Orchestrator.Core;
using Abp.Timing;

namespace UiPath.Orchestrator.Application.Services
{
    #region Only Orchestrator
    public class UserLoginAttemptsService : UiPathAppServiceBase, IUserLoginAttemptsService
    {
        public UserLoginAttemptsService(UserLoginAttemptManager loginsManager)
        {
            _loginsManager = loginsManager;
        }

        public async Task<QueryResult<UserLoginAttemptDto>> FindAllByUserIdAsync(long userId, IQueryOptions<UserLoginAttemptDto, long> queryOptions)
        {
            // The user filter is applied to the entity query before ProjectTo, and the expand
            // properties from the query options are passed into the projection.
            var dtoQuery = _loginsManager.FindAll()
                .Where(x => x.UserId == userId)
                .ProjectTo<UserLoginAttemptDto>(Mapper, null, queryOptions.GetExpandProperties());

            List<UserLoginAttemptDto> logins = await queryOptions.GetListAsync(dtoQuery);
            var count = await queryOptions.GetCountAsync(dtoQuery);
            // Normalization runs after the list is loaded and goes through ABP's Clock, so each
            // CreationTime takes the form the current clock provider uses.
            logins.ForEach(login => login.CreationTime = Clock.Normalize(login.CreationTime));

            return new QueryResult<UserLoginAttemptDto>(logins, count);
        }

        #region Fields
        private readonly UserLoginAttemptManager _loginsManager;
        #endregion
    }

    #endregion
}
