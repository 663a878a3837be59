using UiPath.Robot.Core;

namespace UiPath.Service.Utils
{
    /// <summary>
    /// The service's feature flags read from an environment.
    /// </summary>
    public static class ServiceUtils
    {
        public static TimeSpan UiPathHttpConnectionLifetime(this IEnvironment environment) =>
            new FeatureFlags(environment).UiPathHttpConnectionLifetime;

        public static bool UiPathServerlessContext(this IEnvironment environment) =>
            new FeatureFlags(environment).UiPathServerlessContext;
    }
}
