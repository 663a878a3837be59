/*
 * Plugs the LaunchDarkly feature checker into the application when the
 * FeatureChecker.LaunchDarkly.Enabled setting is true. The setting provider is always added and
 * registered. The SDK client provider, the client and IUiFeatureChecker are registered only when
 * the flag is on, each as a singleton marked as default so it takes precedence over other
 * registrations of the same service.
 */
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Extensibility;
using UiPath.Orchestrator.Core.FeatureFlags;

namespace UiPath.Orchestrator.FeatureFlag.LaunchDarkly
{
    [OnConfigValue("FeatureChecker.LaunchDarkly.Enabled", "true", null)]
    public sealed class LaunchDarklyFeatureCheckerModule : UiAbpModule
    {
        private const string LaunchDarklyAppSettingsKey = "FeatureChecker.LaunchDarkly.Enabled";

        public override void PreInitialize() => Configuration.Settings.Providers.Add<LaunchDarklySettingProvider>();

        public override void Initialize()
        {
            IocManager.Register<LaunchDarklySettingProvider>();
            var isEnabled = SettingsProvider.GetBool(LaunchDarklyAppSettingsKey, false);
            if (!isEnabled)
            {
                return;
            }

            // Because these are singletons, the blocking SDK initialization in
            // LaunchDarklyClientProvider runs once, when the first of these components is
            // resolved.
            IocManager.IocContainer.Register(
                Component.For<ILaunchDarklyClientProvider>()
                    .ImplementedBy<LaunchDarklyClientProvider>()
                    .IsDefault()
                    .LifestyleSingleton());

            IocManager.IocContainer.Register(
                Component.For<ILaunchDarklyClient>()
                    .ImplementedBy<LaunchDarklyClient>()
                    .IsDefault()
                    .LifestyleSingleton());

            IocManager.IocContainer.Register(
                Component.For<IUiFeatureChecker>()
                    .ImplementedBy<LaunchDarklyFeatureChecker>()
                    .IsDefault()
                    .LifestyleSingleton());
        }
    }
}
