/*
 * Converts enums between loader and library types by delegating to EnumConverter.Convert.
 * ExtensionType and InstallMethodName convert in both directions, while InstallationScope converts
 * only toward the library.
 */
namespace UiPath.DriverExtensions.Loader.Adapters
{
    internal static class ExtensionTypeExtensions
    {
        public static DriverExtensions.ExtensionType ToDriverExtensions(this ExtensionType extensionType)
        {
            return EnumConverter.Convert<ExtensionType, DriverExtensions.ExtensionType>(extensionType);
        }

        /// <summary>
        /// Named Adapt to match the library-to-loader direction used by the other Adapt methods in
        /// AdapterExtensions.
        /// </summary>
        public static ExtensionType Adapt(this DriverExtensions.ExtensionType extensionType)
        {
            return EnumConverter.Convert<DriverExtensions.ExtensionType, ExtensionType>(extensionType);
        }
    }

    /// <summary>
    /// Only the loader-to-library direction exists; the adapters pass scopes into the library and
    /// never read them back.
    /// </summary>
    internal static class InstallationScopeExtensions
    {
        public static DriverExtensions.InstallationScope ToDriverExtensions(this InstallationScope installationScope)
        {
            return EnumConverter.Convert<InstallationScope, DriverExtensions.InstallationScope>(installationScope);
        }
    }

    internal static class InstallMethodNameExtensions
    {
        public static DriverExtensions.InstallMethodName ToDriverExtensions(this InstallMethodName installMethodName)
        {
            return EnumConverter.Convert<InstallMethodName, DriverExtensions.InstallMethodName>(installMethodName);
        }

        public static InstallMethodName Adapt(this DriverExtensions.InstallMethodName installMethodName)
        {
            return EnumConverter.Convert<DriverExtensions.InstallMethodName, InstallMethodName>(installMethodName);
        }
    }
}
