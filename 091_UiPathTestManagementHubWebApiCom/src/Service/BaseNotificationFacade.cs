using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.WebApiCommon.Service;

/// <summary>
/// Base of the facades that turn an outcome message into a platform notification: notifications
/// go through the platform's notification service, so they are sent only where the platform is
/// joined, and they link to the page in the frontend.
/// </summary>
public abstract class BaseNotificationFacade<T>
{
    private readonly IServiceScopeFactory _serviceScopeFactory;

    protected BaseNotificationFacade(IServiceScopeFactory serviceScopeFactory)
    {
        _serviceScopeFactory = serviceScopeFactory;
    }

    public abstract Task CreateAndPublishNotificationAsync(T message);

    protected bool VerifyNotificationCriteria()
    {
        using var scope = _serviceScopeFactory.CreateScope();
        return scope.ServiceProvider.GetRequiredService<IOptions<PlatformConfiguration>>().Value.IsPlatformIntegrationEnabled();
    }

    protected string FetchRedirectUrl(string relativeUrl)
    {
        using var scope = _serviceScopeFactory.CreateScope();
        return scope.ServiceProvider.GetRequiredService<IApplicationRoutingService>().GetFrontendAbsoluteUrl(relativeUrl);
    }
}
