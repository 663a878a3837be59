/*
 * Enumerations and one constant that the bootstrapper UI uses for installer choices, detection
 * states and validation kinds. The Display attributes tie selected members to localized captions.
 */
using System.ComponentModel.DataAnnotations;
using UiPath.Bootstrapper.UI.Localization;

namespace UiPath.Bootstrapper.UI.Enums
{
    public enum ApplicationPoolAuthentication
    {
        /// <summary>
        /// nameof makes the key a compile-time name in Resources, so renaming that resource entry
        /// breaks the build instead of silently losing the caption.
        /// </summary>
        [Display(Name = nameof(Resources.ApplicationPoolIdentity), ResourceType = (typeof(Resources)))]
        Identity,
        [Display(Name = nameof(Resources.CustomAccount), ResourceType = (typeof(Resources)))]
        CustomAccount
    }
    public enum CommonValidationType
    {
        Password,
        CertificateSubject,
        DatabaseName
    }
    /// <summary>
    /// Initializing comes first, then one of the three Detected states, then Applying and either
    /// Applied or Failed, though the enum itself enforces no order.
    /// </summary>
    public enum InstallationState
    {
        Initializing,
        DetectedAbsent,
        DetectedPresent,
        DetectedNewer,
        Applying,
        Applied,
        Failed,
    }

    public static class MsiConstants
    {
        /// <summary>
        /// A const, so its value is copied into any assembly that references it at compile time.
        /// </summary>
        public const int InsufficientDiskSpaceErrorCode = 1307;
    }

    /// <summary>
    /// Only FileSystem carries a Display attribute, so the other members have no localized caption
    /// here and fall back to whatever the consumer uses for undecorated members.
    /// </summary>
    public enum OrchestratorStorageType
    {
        [Display(Name = nameof(Resources.FileSystem), ResourceType = (typeof(Resources)))]
        FileSystem,
        Azure,
        Minio,
        Amazon,
    }

    public enum ProductCategory
    {
        Product,
        Tool
    }
    public enum RespType
    {
        [Display(Name = nameof(Resources.UsingHAA), ResourceType = (typeof(Resources)))]
        HAA,
        [Display(Name = nameof(Resources.UsingRESPCompatible), ResourceType = (typeof(Resources)))]
        RESPCompatible
    }
    public enum SqlServerAuthentication
    {
        [Display(Name = nameof(Resources.WindowsIntegratedAuthentication), ResourceType = (typeof(Resources)))]
        WindowsIntegrated,
        [Display(Name = nameof(Resources.SqlServerAuthentication), ResourceType = (typeof(Resources)))]
        ServerAuthentication
    }
    public enum StudioInstallationType
    {
        [Display(Name = nameof(Resources.RobotAsService), ResourceType = (typeof(Resources)))]
        RobotAsAService,
        [Display(Name = nameof(Resources.UserMode), ResourceType = (typeof(Resources)))]
        UserMode
    }
    public enum StudioProductsToInstall
    {
        [Display(Name = nameof(Resources.InstallRobotOnly), ResourceType = (typeof(Resources)))]
        RobotOnly,
        [Display(Name = nameof(Resources.InstallStudioWithRobot), ResourceType = (typeof(Resources)))]
        StudioAndRobot
    }
}
