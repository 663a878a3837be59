/*
 * An MVC action filter attribute that marks a request as authorized only when it carries an
 * authenticated user token and passes three checks in order: partition, then scopes, then group
 * membership. The three checks are driven by the rule strings held in the public fields. It shares
 * an authorization context on the HttpContext with other filters. If an earlier filter already
 * authorized the request, it does nothing. On success it sets IsAuthorized and records which
 * scopes and groups were checked.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using System.Linq;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Common.Authorization.Abstractions;
using UiPath.Common.Authorization.Helpers;
using UiPath.Common.Authorization.Filters;
using UiPath.Common.Authorization.Handlers;
using Microsoft.AspNetCore.Http;


namespace UiPath.Common.Authorization.Filters;

public class AuthorizeUserByGroupMemberships : UiPathAuthorizeBaseAttribute
{
    public string ScopeValidations;

    /// <summary>
    /// Defaults to a routing-header partition rule, which PartitionValidationRule.Parse reads
    /// later.
    /// </summary>
    public string? PartitionValidation = "{\"Type\": \"routingHeader\"}";

    public string? GroupValidations;

    public override AuthorizeFiltersOrder FilterOrder => AuthorizeFiltersOrder.AuthorizeUserByGroupMemberships;

    public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        // All three rule strings must be set before anything runs, but these guards live only
        // here, so calling AuthorizeContextAsync directly skips them.
        ArgumentNullException.ThrowIfNull(context, nameof(context));
        ArgumentNullException.ThrowIfNull(ScopeValidations, nameof(ScopeValidations));
        ArgumentNullException.ThrowIfNull(PartitionValidation, nameof(PartitionValidation));
        ArgumentNullException.ThrowIfNull(GroupValidations, nameof(GroupValidations));

        await AuthorizeContextAsync(context);
        // The action continues whether or not IsAuthorized was set, since failed checks only
        // return early.
        await next();
    }

    public async Task AuthorizeContextAsync(ActionExecutingContext context)
    {
        var logger = context?.HttpContext?.RequestServices.GetRequiredService<IUiPathLogger<AuthorizeUserByGroupMemberships>>();
        ArgumentNullException.ThrowIfNull(logger, nameof(logger));

        try
        {
            var ctx = context.HttpContext?.GetAuthorizationContext();
            // A context already flagged by another filter ends the work here, before any rule is
            // parsed or handler built.
            if (ctx is { IsAuthorized: true })
            {
                return;
            }

            // Requests without a user token or without an authenticated identity leave without a
            // context being created.
            if (!ClaimHelper.IsUserToken(context?.HttpContext?.User?.Claims) ||
                context?.HttpContext?.User.Identity is not { IsAuthenticated: true })
            {
                return;
            }

            // Creates the context only when none exists, so one set up by an earlier filter is
            // reused.
            ctx ??= context?.HttpContext?.InitializeAuthorizationContext();

            // Each failing check logs and returns, so later checks, including the group membership
            // service lookup, never run after an earlier failure.
            var partitionValidationRule = PartitionValidationRule.Parse(PartitionValidation!);
            var partitionValidationHandler = new PartitionValidationHandler(partitionValidationRule, context);
            var partitionValidationResult = partitionValidationHandler.RunValidation(context?.HttpContext);

            if (!partitionValidationResult)
            {
                logger.LogError("Validation failed for AuthorizeUserByGroupMemberships. Handler: PartitionValidationHandler");
                return;
            }
            

            var scopeValidationRule = ScopeValidationRule.Parse(ScopeValidations!);
            var scopeValidationHandler = new ScopeValidationHandler(scopeValidationRule);
            bool scopeValidationResult = await scopeValidationHandler.RunValidationAsync(context?.HttpContext?.User);
            if (!scopeValidationResult)
            {
                logger.LogError("Validation failed for AuthorizeUserByGroupMemberships. Handler: ScopeValidationHandler");
                return;
            }

            var membershipService = context?.HttpContext?.RequestServices.GetRequiredService<IGroupMembershipService>();
            var groupValidationRule = GroupValidationRule.Parse(GroupValidations!);
            var groupValidationHandler = new GroupValidationHandler(groupValidationRule, membershipService);
            bool groupValidationResult = await groupValidationHandler.RunValidationAsync(context?.HttpContext?.User);
            if (!groupValidationResult)
            {
                logger.LogError("Validation failed for AuthorizeUserByGroupMemberships. Handler: GroupValidationHandler");
            }

            // Groups passing is the last gate, and the flag can only be set on a context that
            // exists.
            if (groupValidationResult && ctx != null)
            {
                ctx.IsAuthorized = true;

                // For example, ScopeNames ["a","b"] and Values ["g1"] give the details "scopes: a
                // b, grps: g1".
                string scopeString = scopeValidationRule != null 
                                   ? string.Join(" ", scopeValidationRule.ScopeNames) 
                                   : string.Empty;
                string groupString = groupValidationRule != null 
                                   ? string.Join(" ", groupValidationRule.Values) 
                                   : string.Empty;
                string details = $"scopes: {scopeString}, grps: {groupString}";

                ctx.Results.Add(new EvaluationResult 
                { 
                    Name = nameof(AuthorizeUserByGroupMemberships), 
                    Details = details 
                });
            }
        }
        catch (Exception ex)
        {
            // Errors from parsing or handlers are logged and swallowed, leaving the request
            // unauthorized by this filter.
            logger.LogError(ex, "Error while executing AuthorizeUserByGroupMemberships.");
        }
    }
}
