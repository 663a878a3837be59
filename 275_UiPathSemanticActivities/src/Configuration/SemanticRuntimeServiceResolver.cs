/*
 * Wraps the runtime service resolver and register; the static constructor hands the register to
 * ServiceRegistry once before first use, and Get resolves through Instance.
 */
using UiPath.UIAutomationNext.Activities.Services;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Configuration;

internal static class SemanticRuntimeServiceResolver
{
    public static IServiceResolver Instance => RuntimeServiceResolver.Instance;
    public static IServiceRegister Register => RuntimeServiceResolver.Register;
    
    static SemanticRuntimeServiceResolver()
    {
        ServiceRegistry.Register(RuntimeServiceResolver.Register);
    }
    
    public static T Get<T>() where T : class => Instance.Get<T>();
}
