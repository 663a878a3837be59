using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authentication;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Converters;
using UiPath.TestManagementHub.WebApiCommon;
using Xunit;
using static System.Environment;

namespace Enterprise.Tests.P279;

public class ConnectorContractTests
{
    private sealed class TokenChecker(IOperationContextAccessor accessor) : ITokenCheckService
    {
        public bool FilteringDisabledDuringLookup;
        public Task<Guid?> GetTenantForTokenAsync(string token)
        {
            FilteringDisabledDuringLookup = accessor.OperationContext.TenantFilterDisabled;
            return Task.FromResult(token == "good" ? Tenant : (Guid?)null);
        }
    }

    private static readonly Guid Tenant = Guid.NewGuid();

    private static async Task<(AuthenticateResult Result, TokenChecker Checker, IOperationContextAccessor Accessor)> AuthenticateAsync(string token)
    {
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IOperationContextAccessor, OperationContextAccessor>();
        services.AddSingleton<TokenChecker>();
        services.AddAuthentication().AddScheme<ConnectorApiTokenAuthenticationSchemeOptions, ConnectorApiTokenAuthenticationHandler<TokenChecker>>("connector", _ => { });
        var provider = services.BuildServiceProvider();
        var accessor = provider.GetRequiredService<IOperationContextAccessor>();
        _ = accessor.OperationContext;

        var context = new DefaultHttpContext { RequestServices = provider };
        if (token != null)
        {
            context.Request.RouteValues[ConnectorConstants.TOKEN] = token;
        }
        var result = await context.AuthenticateAsync("connector");
        return (result, provider.GetRequiredService<TokenChecker>(), accessor);
    }

    [Fact]
    public async Task Route_token_of_a_tenant_authenticates_with_its_tenant_claim()
    {
        var (result, checker, accessor) = await AuthenticateAsync("good");

        Assert.True(result.Succeeded);
        Assert.Equal(Tenant.ToString(), result.Principal.FindFirst("tm.tid").Value);
        Assert.True(checker.FilteringDisabledDuringLookup);
        Assert.False(accessor.OperationContext.TenantFilterDisabled);
    }

    [Fact]
    public async Task Missing_or_unknown_token_fails()
    {
        Assert.Equal("No token in url.", (await AuthenticateAsync(null)).Result.Failure.Message);
        Assert.Equal("Invalid token.", (await AuthenticateAsync("bad")).Result.Failure.Message);
    }

    [Fact]
    public void Defect_description_log_table_becomes_plain_text()
    {
        var converter = new DefectDescriptionSimpleTextAreaConverter();
        var description = string.Join("\n",
            "Test failed", "2024-01-01", "5s", "Details: [Orchestrator](http://x/job/1)", "",
            "|Level|Message|Source|", "|---|---|---|", "|Info||Robot|", "|Error|Boom|");

        var text = converter.Convert(description);

        Assert.Equal("Test failed 2024-01-01 5s" + NewLine + NewLine
            + "Details: " + NewLine + "Orchestrator: http://x/job/1" + NewLine + NewLine
            + "Level: Info" + NewLine + "Source: Robot" + NewLine + NewLine
            + "|Error|Boom|" + NewLine + NewLine, text);
        Assert.Equal("no table here", converter.Convert("no table here"));
    }

    [Theory]
    [InlineData("Test failed|1", "Test failed|1 ")]
    [InlineData("Test failed\n2024-01-01\n5s\nDetails: none\n|Info|Boom|", "Test failed 2024-01-01 5s\n\nDetails: none")]
    public void Defect_description_without_a_log_table_converts_its_lines(string description, string expected)
    {
        Assert.Equal(expected.Replace("\n", NewLine), new DefectDescriptionSimpleTextAreaConverter().Convert(description));
    }
}
