/*
 * Adds the design-time services to the shared resolver; the activity factory service is registered
 * as a singleton, so resolves share one instance.
 */
using UiPath.Semantic.Activities.Design.Services;
using UiPath.Semantic.Activities.Design.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Design.Configuration
{
    internal static class ServiceRegistry
    {
        public static void Register(IServiceRegister register)
        {
            register.RegisterSingleton<IActivityFactoryService>(_ => new ActivityFactoryService());
        }
    }
}
