/*
 * Serves a user's login attempts from the identity server, translating a narrow subset of OData
 * query options into the client's paging, sorting and since parameters. The user is loaded locally
 * first and then passed to the client. Each returned attempt is mapped to the local DTO with the
 * matching ABP login result type. Any ordering or filter shape outside what is supported is
 * rejected with NotSupportedException before the user query runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.UI;
using Microsoft.OData.UriParser;
using UiPath.IdentityServer.Client.Models;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.UserLoginAttempts;
using UiPath.Orchestrator.Application.Extensions;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.IdentityServer;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Services.Users;
using UserLoginAttemptDto = UiPath.Orchestrator.Application.Dto.UserLoginAttempts.UserLoginAttemptDto;

namespace UiPath.Orchestrator.Application.Services
{
    public class UserLoginAttemptsIdentityServerService : UiPathAppServiceBase, IUserLoginAttemptsService
    {
        private readonly IIdentityServerClient _identityServerClient;
        private readonly IUserRepository _userRepository;

        public UserLoginAttemptsIdentityServerService(
            IIdentityServerClient identityServerClient,
            IUserRepository userRepository)
        {
            _identityServerClient = identityServerClient;
            _userRepository = userRepository;
        }

        public async Task<QueryResult<UserLoginAttemptDto>> FindAllByUserIdAsync(
            long userId,
            IQueryOptions<UserLoginAttemptDto, long> queryOptions)
        {
            string orderBy = null;
            bool? descending = null;
            // Only a single-property $orderby is forwarded: "$orderby=ClientName desc" gives
            // orderBy "ClientName" and descending true. Without $orderby, both stay null.
            if (queryOptions.HasOrderByQueryOption())
            {
                var orderByClause = queryOptions.GetOrderByClause();

                if (orderByClause.Expression is not SingleValuePropertyAccessNode orderBySingleValuePropertyAccessNode)
                {
                    throw new NotSupportedException("$sort clause not supported");
                }

                orderBy = orderBySingleValuePropertyAccessNode.Property.Name;
                descending = orderByClause.Direction == OrderByDirection.Descending;
            }

            var since = GetCreationTimeFilterValue(queryOptions);
            // A missing user throws NotFound; the loaded user supplies the Id set on every mapped
            // attempt.
            var user = await _userRepository
                           .GetQuery(UserQueries.IncludeLogins, true)
                           .FirstOrDefaultAsync(x => x.Id == userId)
                       ?? throw new NotFoundException(Resources.Enums.ErrorCode.UserNotFound, LocalizableMessage.Create(nameof(Resources.Server.Resource.UserNotFound)));

            var result = await _identityServerClient.GetLoginAttemptsAsync(
                user,
                queryOptions.Top,
                queryOptions.Skip,
                orderBy,
                descending,
                since);

            // The count comes from the identity server's TotalCount, not from the size of the
            // returned page, and reading .Value requires the server to supply it.
            return new QueryResult<UserLoginAttemptDto>(
                result.Results.Select(l => MapLoginAttempt(user, l)).ToList(),
                (int)result.TotalCount.Value);
        }

        /// <summary>
        /// Id, Result and CreationTime are read through .Value, so an attempt missing any of them
        /// throws InvalidOperationException.
        /// </summary>
        private static UserLoginAttemptDto MapLoginAttempt(
            UiUser user,
            UiPath.IdentityServer.Client.Models.UserLoginAttemptDto loginAttempt)
            => new ()
            {
                Id = loginAttempt.Id.Value,
                UserId = user.Id,
                ClientIpAddress = loginAttempt.ClientIpAddress,
                ClientName = loginAttempt.ClientName,
                BrowserInfo = loginAttempt.BrowserInfo,
                Result = MapLoginAttemptResult(loginAttempt.Result.Value),
                CreationTime = loginAttempt.CreationTime.Value
            };

        /// <summary>
        /// ExternalFailedAuthentication and UnknownExternalLogin both become UnknownExternalLogin,
        /// and InvalidUserNameTenancyName becomes InvalidUserNameOrEmailAddress. Any value not
        /// listed throws ArgumentOutOfRangeException.
        /// </summary>
        private static AbpLoginResultType MapLoginAttemptResult(LoginAttemptResult loginAttemptResult) =>
            loginAttemptResult switch
            {
                LoginAttemptResult.Success => AbpLoginResultType.Success,
                LoginAttemptResult.InvalidPassword => AbpLoginResultType.InvalidPassword,
                LoginAttemptResult.UserIsNotActive => AbpLoginResultType.UserIsNotActive,
                LoginAttemptResult.InvalidUserNameTenancyName => AbpLoginResultType.InvalidUserNameOrEmailAddress,
                LoginAttemptResult.TenantIsNotActive => AbpLoginResultType.TenantIsNotActive,
                LoginAttemptResult.UserEmailIsNotConfirmed => AbpLoginResultType.UserEmailIsNotConfirmed,
                LoginAttemptResult.UnknownExternalLogin => AbpLoginResultType.UnknownExternalLogin,
                LoginAttemptResult.LockedOut => AbpLoginResultType.LockedOut,
                LoginAttemptResult.ExternalFailedAuthentication => AbpLoginResultType.UnknownExternalLogin,
                _ => throw new ArgumentOutOfRangeException(nameof(loginAttemptResult))
            };

        /// <summary>
        /// Accepts exactly one filter shape: the CreationTime property compared with gt or ge
        /// against a DateTimeOffset constant. It returns that constant as the lower bound, and no
        /// $filter gives null. For example, "CreationTime gt X" and "CreationTime ge X" both return
        /// X. Every other shape throws a NotSupportedException naming what was rejected.
        /// </summary>
        private static DateTimeOffset? GetCreationTimeFilterValue(
            IQueryOptions<UserLoginAttemptDto, long> queryOptions)
        {
            if (!queryOptions.HasFilterQueryOption())
            {
                return null;
            }

            var filterClause = queryOptions.GetFilterClause();
            // Compound filters such as an "and" of two comparisons are themselves binary nodes, so
            // they pass here but fail at the property check, because their left side is another
            // operator node.
            if (filterClause.Expression is not BinaryOperatorNode binaryOperatorNode)
            {
                throw new NotSupportedException("$filter clause not supported for filter which is not binary");
            }

            if (binaryOperatorNode.Left is not SingleValuePropertyAccessNode left)
            {
                throw new NotSupportedException("$filter clause not supported for filters which are not on single property");
            }

            if (left.Property.Name != nameof(UserLoginAttemptDto.CreationTime))
            {
                throw new NotSupportedException($"$filter clause not supported for property {left.Property.Name}");
            }

            if (binaryOperatorNode.OperatorKind != BinaryOperatorKind.GreaterThan
                && binaryOperatorNode.OperatorKind != BinaryOperatorKind.GreaterThanOrEqual)
            {
                throw new NotSupportedException(
                    $"$filter clause not supported for operator {binaryOperatorNode.OperatorKind}");
            }

            // The constant must be on the right; a reversed comparison already fails the property
            // check above.
            if (binaryOperatorNode.Right is not ConstantNode constantNode)
            {
                throw new NotSupportedException("$filter clause not supported for non-constant");
            }

            if (constantNode.Value is not DateTimeOffset right)
            {
                throw new NotSupportedException("$filter clause not supported for value which is not DateTimeOffset");
            }

            return right;
        }
    }
}
