using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Common.Authorization.Abstractions;
using UiPath.Common.Authorization.Filters;
using UiPath.Common.Authorization.Handlers;
using UiPath.Common.Authorization.Helpers;
using UiPath.Platform.Logging.Abstractions;
using Xunit;

namespace Enterprise.Tests.P401
{
    public class AuthorizeUserByGroupMembershipsTests
    {
        private static AuthorizeUserByGroupMemberships Filter() => new()
        {
            ScopeValidations = "{\"ScopeNames\": [\"Api.Read\", \"Api.Write\"]}",
            GroupValidations = "{\"Values\": [\"ADMINS\"]}",
        };

        private static ActionExecutingContext Context(string partitionHeader = "p1", bool userToken = true, string scope = "Api.Read other")
        {
            var services = new ServiceCollection().AddLogging();
            services.AddSingleton(typeof(IUiPathLogger<>), typeof(UiPathLogger<>));
            services.AddSingleton<IGroupMembershipService, ClaimsGroupMembershipService>();

            var claims = new List<Claim> { new("scope", scope), new(ClaimHelper.PartitionClaimType, "p1"), new(ClaimHelper.GroupClaimType, "admins") };
            if (userToken)
            {
                claims.Add(new Claim("sub", "user-1"));
            }

            var httpContext = new DefaultHttpContext
            {
                RequestServices = services.BuildServiceProvider(),
                User = new ClaimsPrincipal(new ClaimsIdentity(claims, "Bearer")),
            };
            httpContext.Request.Headers[PartitionValidationHandler.RoutingHeaderName] = partitionHeader;

            var actionContext = new ActionContext(httpContext, new RouteData(), new ActionDescriptor());
            return new ActionExecutingContext(actionContext, new List<IFilterMetadata>(), new Dictionary<string, object>(), controller: null);
        }

        private static async Task<bool> Run(AuthorizeUserByGroupMemberships filter, ActionExecutingContext context)
        {
            var nextCalled = false;
            await filter.OnActionExecutionAsync(context, () =>
            {
                nextCalled = true;
                return Task.FromResult<ActionExecutedContext>(null);
            });
            return nextCalled;
        }

        [Fact]
        public async Task AUserPassingEveryRule_IsMarkedAuthorizedWithTheRules()
        {
            var context = Context();

            Assert.True(await Run(Filter(), context));

            var authorization = context.HttpContext.GetAuthorizationContext();
            Assert.True(authorization.IsAuthorized);
            var result = Assert.Single(authorization.Results);
            Assert.Equal(nameof(AuthorizeUserByGroupMemberships), result.Name);
            Assert.Equal("scopes: Api.Read Api.Write, grps: ADMINS", result.Details);
        }

        [Theory]
        [InlineData("p2", "Api.Read")]
        [InlineData("p1", "Other.Scope")]
        public async Task AFailedPartitionOrScope_LeavesTheRequestUnauthorized(string partition, string scope)
        {
            var context = Context(partition, scope: scope);

            Assert.True(await Run(Filter(), context));

            Assert.False(context.HttpContext.GetAuthorizationContext().IsAuthorized);
        }

        [Fact]
        public async Task AUserOutsideTheGroups_IsNotAuthorized()
        {
            var filter = Filter();
            filter.GroupValidations = "{\"Values\": [\"readers\"]}";
            var context = Context();

            await Run(filter, context);

            Assert.False(context.HttpContext.GetAuthorizationContext().IsAuthorized);
        }

        [Fact]
        public async Task AClientTokenOrAnEarlierAuthorization_IsLeftAlone()
        {
            var clientContext = Context(userToken: false);
            await Run(Filter(), clientContext);
            Assert.Null(clientContext.HttpContext.GetAuthorizationContext());

            var authorizedContext = Context();
            authorizedContext.HttpContext.InitializeAuthorizationContext().IsAuthorized = true;
            await Run(Filter(), authorizedContext);
            Assert.Empty(authorizedContext.HttpContext.GetAuthorizationContext().Results);
        }

        [Fact]
        public async Task ABadRuleIsLoggedAndAMissingRuleThrows()
        {
            var filter = Filter();
            filter.PartitionValidation = "{\"Type\": \"route\"}";
            var context = Context();
            Assert.True(await Run(filter, context));
            Assert.False(context.HttpContext.GetAuthorizationContext().IsAuthorized);

            filter.PartitionValidation = null;
            await Assert.ThrowsAsync<ArgumentNullException>(() => Run(filter, Context()));
        }
    }
}
