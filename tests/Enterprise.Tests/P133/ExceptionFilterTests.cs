using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Claims;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Configuration.Startup;
using Abp.MultiTenancy;
using Abp.Runtime;
using Abp.Runtime.Remoting;
using Abp.Runtime.Security;
using Abp.Runtime.Session;
using Enterprise.Tests.P007;
using Enterprise.Tests.P067;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Orchestrator.Application.Attributes;
using UiPath.Orchestrator.Application.Filters;
using UiPath.Orchestrator.Application.Helpers;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.UiPathSession;
using UiPath.Orchestrator.Core.Web;
using UiPath.Orchestrator.Resources.Enums;
using Xunit;

namespace Enterprise.Tests.P133;

public class ExceptionFilterTests
{
    private static UiClaimsAbpSession Session(long? userId) => new UiClaimsAbpSession(
        Proxy.Of<IPrincipalAccessor>(_ => new ClaimsPrincipal(new ClaimsIdentity(
            userId.HasValue ? new[] { new Claim(AbpClaimTypes.UserId, userId.ToString()) } : Array.Empty<Claim>(), "test"))),
        Proxy.Of<IMultiTenancyConfig>(call => call.Method.ReturnType == typeof(bool) ? false : null),
        Proxy.Of<ITenantResolver>(_ => null),
        new DataContextAmbientScopeProvider<SessionOverride>(new AsyncLocalAmbientDataContext()));

    private static UiApiExceptionFilter Filter(string requestAbortedLogBehavior = null) => new UiApiExceptionFilter(
        Session(7),
        Proxy.Of<ISettingsProvider>(call => (string)call.Arguments[0] == "Logs.RequestAbortedLogBehavior" ? requestAbortedLogBehavior : null));

    [Fact]
    public void A_failed_request_answers_with_its_most_specific_handling_attribute_and_is_logged_with_its_request_context()
    {
        var logger = new RecordingLogger();
        var attributes = new[]
        {
            new ExceptionHandlingAttribute(typeof(Exception), HttpStatusCode.Conflict),
            new ExceptionHandlingAttribute(typeof(ArgumentException), HttpStatusCode.NotAcceptable),
            new ExceptionHandlingAttribute(typeof(InvalidOperationException), HttpStatusCode.Gone),
        };

        var details = Filter().Execute(new ExceptionFilterParams(logger, new ArgumentNullException("name"), false, attributes, new RequestContextData("Api")));

        Assert.Equal(HttpStatusCode.NotAcceptable, details.StatusCode);
        Assert.Equal(ErrorCode.UnknownError, details.ErrorCode);
        var entry = Assert.Single(logger.Written);
        Assert.Equal("Api", entry.ComponentId);
        Assert.Contains("ArgumentNullException", (string)entry["exception"]);
    }

    [Fact]
    public void A_batch_failure_answers_207_with_each_item_s_own_error()
    {
        var batch = new BatchException(new Dictionary<string, Exception>
        {
            ["first"] = new BadRequestException(ErrorCode.InvalidArgument, "bad"),
            ["second"] = new InvalidOperationException("boom"),
        });

        var details = Filter().Execute(new ExceptionFilterParams(new RecordingLogger(), batch, false, null, null));

        Assert.Equal(HttpStatusCode.MultiStatus, details.StatusCode);
        Assert.Equal((int)ErrorCode.InvalidArgument, details.MultipleErrorResults["first"].ErrorCode);
        Assert.Equal((int)ErrorCode.UnknownError, details.MultipleErrorResults["second"].ErrorCode);
    }

    [Fact]
    public void A_request_its_client_aborted_is_not_logged_when_the_setting_says_never()
    {
        var logger = new RecordingLogger();

        Filter("Never").Execute(new ExceptionFilterParams(logger, new TaskCanceledException(), true, null, new RequestContextData("Api")));
        Assert.Empty(logger.Written);

        Filter("Never").Execute(new ExceptionFilterParams(logger, new TaskCanceledException(), false, null, new RequestContextData("Api")));
        Assert.Single(logger.Written);
    }

    [Fact]
    public void Authorization_failures_are_401_without_a_user_and_403_with_one_and_licensing_failures_show_their_status()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, UiApiExceptionHelper.GetExceptionDetails(new AbpAuthorizationException("no"), Session(null)).statusCode);
        Assert.Equal(HttpStatusCode.Forbidden, UiApiExceptionHelper.GetExceptionDetails(new AbpAuthorizationException("no"), Session(7)).statusCode);

        var (unreachable, unreachableStatus) = UiApiExceptionHelper.GetExceptionDetails(new ServerCommunicationException(new Exception("down"), null), Session(7));
        Assert.Equal(HttpStatusCode.ServiceUnavailable, unreachableStatus);
        Assert.StartsWith("ERR1030: ", unreachable.Message);
        Assert.Equal(-1030, unreachable.ErrorCode);

        var (generic, genericStatus) = UiApiExceptionHelper.GetExceptionDetails(new GenericLicenseException(new Exception("?")), Session(7));
        Assert.Equal(HttpStatusCode.BadRequest, genericStatus);
        Assert.Equal(HttpStatusCode.BadRequest, UiApiExceptionHelper.GetExceptionDetails(new BadRequestException(ErrorCode.InvalidArgument, "bad"), Session(7)).statusCode);
    }
}
