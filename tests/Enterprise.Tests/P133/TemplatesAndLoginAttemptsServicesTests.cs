using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Authorization.Users;
using Abp.Domain.Uow;
using AutoMapper;
using Enterprise.Tests.P007;
using Enterprise.Tests.P067;
using UiPath.IdentityServer.Client.Models;
using MessageTemplateDto = UiPath.Orchestrator.Application.Dto.MessageTemplateDto;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.Services;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.IdentityServer;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Templates;
using UiPath.Orchestrator.Core.Services.Templates;
using UiPath.Orchestrator.Core.Services.Users;
using Xunit;
using AttemptDto = UiPath.Orchestrator.Application.Dto.UserLoginAttempts.UserLoginAttemptDto;

namespace Enterprise.Tests.P133;

/// <summary>The message templates service and both login-attempts services, over list repositories and a recorded identity server.</summary>
public class TemplatesAndLoginAttemptsServicesTests
{
    private static readonly IUnitOfWorkManager UnitOfWork = Proxy.Of<IUnitOfWorkManager>(_ => Proxy.Of<IActiveUnitOfWork>(_ => Proxy.Of<IDisposable>(_ => null)));

    private static IUiSession Session(int? tenantId) => Proxy.Of<IUiSession>(call => call.Method.Name == "get_TenantId" ? tenantId : null);

    [Fact]
    public async Task Templates_fall_back_to_the_system_one_and_an_update_keeps_the_name_and_reaches_the_identity_server()
    {
        var templates = new ListRepository<UiMessageTemplate>();
        templates.Insert(new UiMessageTemplate { Name = "Welcome", Value = "system" });
        templates.Insert(new UiMessageTemplate { Name = "Reset", Value = "mine", TenantId = 4 });
        var sent = new List<object[]>();
        var identityServer = Proxy.Of<IIdentityServerClient>(call => { sent.Add(call.Arguments); return Task.CompletedTask; });
        var service = new MessageTemplatesService(new MessageTemplatesManager(templates) { UnitOfWorkManager = UnitOfWork }, identityServer)
        {
            AbpSession = Session(4),
            UnitOfWorkManager = UnitOfWork,
        };

        Assert.Equal("system", await service.GetTemplateValueAsync("Welcome"));
        Assert.Equal("mine", await service.GetTemplateValueAsync("Reset"));
        await Assert.ThrowsAsync<NotFoundException>(() => service.GetTemplateValueAsync("Missing"));
        await Assert.ThrowsAsync<BadRequestException>(() => service.UpdateAsync(new MessageTemplateDto { Name = "Other", Value = "x" }, "Reset"));
        await service.UpdateAsync(new MessageTemplateDto { Name = "reset", Value = "<p>new</p><script>alert(1)</script>" }, "Reset");

        var stored = templates.Rows.Single(t => t.TenantId == 4).Value;
        Assert.DoesNotContain("script", stored);
        Assert.Contains("new", stored);
        Assert.Equal(new object[] { "Reset", stored }, Assert.Single(sent));
    }

    [Fact]
    public async Task Login_attempts_of_one_user_are_listed_from_the_orchestrator_s_own_records()
    {
        var attempts = new ListRepository<UserLoginAttempt>();
        attempts.Insert(new UserLoginAttempt { UserId = 7, ClientName = "web", Result = AbpLoginResultType.Success });
        attempts.Insert(new UserLoginAttempt { UserId = 8, ClientName = "web", Result = AbpLoginResultType.InvalidPassword });
        attempts.Insert(new UserLoginAttempt { UserId = 7, ClientName = "robot", Result = AbpLoginResultType.InvalidPassword });
        var service = new UserLoginAttemptsService(new UserLoginAttemptManager(attempts))
        {
            Mapper = new MapperConfiguration(cfg => cfg.CreateMap<UserLoginAttempt, AttemptDto>()).CreateMapper(),
        };

        var result = await service.FindAllByUserIdAsync(7, new QueryOptions<AttemptDto>("?$filter=Result eq 'InvalidPassword'"));

        Assert.Equal("robot", Assert.Single(result.Data).ClientName);
        Assert.Equal(1, result.TotalEntitiesNumber);
    }

    [Fact]
    public async Task Login_attempts_from_the_identity_server_pass_on_the_sort_and_since_and_map_its_results()
    {
        var user = new UiUser { Id = 7 };
        object[] asked = null;
        var identityServer = Proxy.Of<IIdentityServerClient>(call =>
        {
            asked = call.Arguments;
            return Task.FromResult(new UserLoginAttemptDtoPagedResultDto(3, new List<UserLoginAttemptDto>
            {
                new UserLoginAttemptDto(id: 11, clientName: "web", result: LoginAttemptResult.ExternalFailedAuthentication, creationTime: new DateTime(2024, 2, 1)),
            }));
        });
        var users = Proxy.Of<IUserRepository>(_ => new[] { user }.AsQueryable());
        var service = new UserLoginAttemptsIdentityServerService(identityServer, users);

        var result = await service.FindAllByUserIdAsync(7, new QueryOptions<AttemptDto>("?$orderby=CreationTime desc&$top=5&$filter=CreationTime ge 2024-01-01T00:00:00Z"));

        Assert.Equal(new object[] { user, 5, null, "CreationTime", true, new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero) }, asked);
        var attempt = Assert.Single(result.Data);
        Assert.Equal((11L, 7L, AbpLoginResultType.UnknownExternalLogin, 3), (attempt.Id, attempt.UserId, attempt.Result, result.TotalEntitiesNumber));
        await Assert.ThrowsAsync<NotSupportedException>(() => service.FindAllByUserIdAsync(7, new QueryOptions<AttemptDto>("?$filter=ClientName eq 'web'")));
        await Assert.ThrowsAsync<NotFoundException>(() => service.FindAllByUserIdAsync(8, new QueryOptions<AttemptDto>("")));
    }
}
