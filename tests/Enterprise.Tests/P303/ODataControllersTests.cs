using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Runtime.Session;
using Castle.DynamicProxy;
using Enterprise.Tests.P007;
using Enterprise.Tests.P067;
using Microsoft.AspNetCore.Mvc;
using Microsoft.OData;
using UiPath.Orchestrator.Application.Dto.CredentialStores;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Web.Api.OData.Controllers;
using Xunit;
using AttemptDto = UiPath.Orchestrator.Application.Dto.UserLoginAttempts.UserLoginAttemptDto;

namespace Enterprise.Tests.P303;

/// <summary>The message templates, user login attempts and credential store hosts OData controllers over recorded services.</summary>
public class ODataControllersTests
{
    [Fact]
    public async Task Message_templates_are_listed_as_a_page_and_an_update_reaches_the_service_by_key()
    {
        var calls = new List<IInvocation>();
        var service = Proxy.Of<IMessageTemplatesService>(call =>
        {
            calls.Add(call);
            return call.Method.Name == "FindAllAsync"
                ? Task.FromResult(new QueryResult<MessageTemplateDto>(new[] { new MessageTemplateDto { Name = "Welcome" } }, 3))
                : Task.CompletedTask;
        });
        var controller = new MessageTemplatesController(service);

        var page = await controller.Get(new QueryOptions<MessageTemplateDto>("?$top=1").ODataQueryOptions);
        var template = new MessageTemplateDto { Name = "Welcome", Value = "hi" };
        var put = await controller.Put("Welcome", template);

        Assert.Equal("Welcome", Assert.Single(page.Cast<MessageTemplateDto>()).Name);
        Assert.Equal(3, page.Count);
        Assert.Equal(1, ((IQueryOptions<MessageTemplateDto, string>)calls[0].Arguments[0]).Top);
        Assert.IsType<OkResult>(put);
        Assert.Equal(new object[] { template, "Welcome" }, calls[1].Arguments);
    }

    [Fact]
    public async Task Login_attempts_of_the_caller_need_no_permission_and_another_user_s_need_users_view()
    {
        var asked = new List<string>();
        var granted = false;
        var checker = Proxy.Of<IPermissionChecker>(call =>
        {
            asked.Add((string)call.Arguments.Last());
            return Task.FromResult(granted);
        });
        var service = Proxy.Of<IUserLoginAttemptsService>(call => Task.FromResult(
            new QueryResult<AttemptDto>(new[] { new AttemptDto { UserId = (long)call.Arguments[0] } }, 1)));
        var session = Proxy.Of<IAbpSession>(call => call.Method.Name == "get_UserId" ? (long?)7 : null);
        var controller = new UserLoginAttemptsController(service, checker) { AbpSession = session };
        var options = new QueryOptions<AttemptDto>("").ODataQueryOptions;

        var own = await controller.Get(7, options);
        Assert.Empty(asked);
        Assert.Equal(7, Assert.Single(own.Cast<AttemptDto>()).UserId);

        await Assert.ThrowsAsync<AbpAuthorizationException>(() => controller.Get(8, options));
        Assert.Equal("Users.View", Assert.Single(asked));
        granted = true;
        Assert.Equal(1, (await controller.Get(8, options)).Count);
    }

    [Fact]
    public async Task Credential_store_hosts_reject_an_invalid_query_before_the_service_and_delete_answers_204()
    {
        var calls = new List<IInvocation>();
        var host = new CredentialStoreHostDto { Id = 4, Name = "vault" };
        var service = Proxy.Of<ICredentialStoreHostsService>(call =>
        {
            calls.Add(call);
            return call.Method.Name switch
            {
                "FindAllAsync" => Task.FromResult(new QueryResult<CredentialStoreHostDto>(new[] { host }, 2)),
                "GetInstanceAsync" => Task.FromResult(host),
                _ => Task.CompletedTask
            };
        });
        var controller = new CredentialStoreHostsController(service);

        var page = await controller.Get(new QueryOptions<CredentialStoreHostDto>("?$top=1").ODataQueryOptions);
        Assert.Equal(2, page.Count);
        Assert.Equal(1, ((IQueryOptions<CredentialStoreHostDto, long>)calls[0].Arguments[0]).Top);

        var tooLong = string.Join(" or ", Enumerable.Repeat("Name eq 'a'", 60));
        await Assert.ThrowsAsync<ODataException>(() => controller.Get(QueryOptions<CredentialStoreHostDto>.Filter(tooLong).ODataQueryOptions));
        Assert.Single(calls);

        var one = Assert.IsType<OkObjectResult>(await controller.Get(4, new QueryOptions<CredentialStoreHostDto>("").ODataQueryOptions));
        Assert.Same(host, one.Value);
        Assert.IsType<NoContentResult>(await controller.Delete(4, true));
        Assert.Equal(new object[] { 4L, true }, calls.Last().Arguments);
    }
}
