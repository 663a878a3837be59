namespace UiPath.Web.Client19_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for FailedQueueItemDtoErrorCode; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FailedQueueItemDtoErrorCode
    {
        [EnumMember(Value = "Unknown")]
        Unknown,
        [EnumMember(Value = "MultipleErrors")]
        MultipleErrors,
        [EnumMember(Value = "InvalidRequest")]
        InvalidRequest,
        [EnumMember(Value = "NameAlreadyUsed")]
        NameAlreadyUsed,
        [EnumMember(Value = "ItemNotFound")]
        ItemNotFound,
        [EnumMember(Value = "StringProtectFailed")]
        StringProtectFailed,
        [EnumMember(Value = "ItemAlreadyExists")]
        ItemAlreadyExists,
        [EnumMember(Value = "ErrorDeleting")]
        ErrorDeleting,
        [EnumMember(Value = "ErrorInserting")]
        ErrorInserting,
        [EnumMember(Value = "ErrorUpdating")]
        ErrorUpdating,
        [EnumMember(Value = "ErrorSendingEmail")]
        ErrorSendingEmail,
        [EnumMember(Value = "InvalidArgument")]
        InvalidArgument,
        [EnumMember(Value = "SqlAcquireLockFailure")]
        SqlAcquireLockFailure,
        [EnumMember(Value = "LibrariesFeedInUse")]
        LibrariesFeedInUse,
        [EnumMember(Value = "HasDependentItems")]
        HasDependentItems,
        [EnumMember(Value = "ItemIsInUse")]
        ItemIsInUse,
        [EnumMember(Value = "ParameterMissing")]
        ParameterMissing,
        [EnumMember(Value = "ParameterInvalid")]
        ParameterInvalid,
        [EnumMember(Value = "DuplicateReference")]
        DuplicateReference,
        [EnumMember(Value = "ForbiddenOperation")]
        ForbiddenOperation,
        [EnumMember(Value = "InvalidUser")]
        InvalidUser,
        [EnumMember(Value = "FeatureDisabled")]
        FeatureDisabled,
        [EnumMember(Value = "OptimisticConcurrency")]
        OptimisticConcurrency,
        [EnumMember(Value = "EncryptionException")]
        EncryptionException,
        [EnumMember(Value = "CannotCreateOrMigrateTenantDb")]
        CannotCreateOrMigrateTenantDb,
        [EnumMember(Value = "TenantIsRequired")]
        TenantIsRequired,
        [EnumMember(Value = "InvalidAuditRelationship")]
        InvalidAuditRelationship,
        [EnumMember(Value = "InvalidOrganizationUnit")]
        InvalidOrganizationUnit,
        [EnumMember(Value = "RequiredOrganizationUnit")]
        RequiredOrganizationUnit,
        [EnumMember(Value = "OrganizationUnitNotEditable")]
        OrganizationUnitNotEditable,
        [EnumMember(Value = "MachineAlreadyPairedWithDifferentLicenseKey")]
        MachineAlreadyPairedWithDifferentLicenseKey,
        [EnumMember(Value = "NoAvailableLicenses")]
        NoAvailableLicenses,
        [EnumMember(Value = "HasAttachedRobots")]
        HasAttachedRobots,
        [EnumMember(Value = "InvalidMachineKey")]
        InvalidMachineKey,
        [EnumMember(Value = "MachineNameRequired")]
        MachineNameRequired,
        [EnumMember(Value = "UserNameRequired")]
        UserNameRequired,
        [EnumMember(Value = "CannotDeleteBusyRobot")]
        CannotDeleteBusyRobot,
        [EnumMember(Value = "MachineNameCannotChange")]
        MachineNameCannotChange,
        [EnumMember(Value = "MachineLicenseCannotChange")]
        MachineLicenseCannotChange,
        [EnumMember(Value = "CannotUpdateBusyRobot")]
        CannotUpdateBusyRobot,
        [EnumMember(Value = "MachineTypeCannotChange")]
        MachineTypeCannotChange,
        [EnumMember(Value = "UserNameInvalid")]
        UserNameInvalid,
        [EnumMember(Value = "SessionAlreadyActive")]
        SessionAlreadyActive,
        [EnumMember(Value = "CannotAssignMachineToFloatingRobot")]
        CannotAssignMachineToFloatingRobot,
        [EnumMember(Value = "CannotUpdateRobotHostingType")]
        CannotUpdateRobotHostingType,
        [EnumMember(Value = "CannotAssignMachineTemplateToStandardRobot")]
        CannotAssignMachineTemplateToStandardRobot,
        [EnumMember(Value = "CannotUpdateActiveSession")]
        CannotUpdateActiveSession,
        [EnumMember(Value = "MachineTemplateUniqueLicenseKey")]
        MachineTemplateUniqueLicenseKey,
        [EnumMember(Value = "InvalidMachineId")]
        InvalidMachineId,
        [EnumMember(Value = "InvalidNonProductionMachineSlots")]
        InvalidNonProductionMachineSlots,
        [EnumMember(Value = "InvalidUnattendedMachineSlots")]
        InvalidUnattendedMachineSlots,
        [EnumMember(Value = "DisconnectedRobot")]
        DisconnectedRobot,
        [EnumMember(Value = "UnResponsiveRobot")]
        UnResponsiveRobot,
        [EnumMember(Value = "UnsupportedFloatingSessionRobotType")]
        UnsupportedFloatingSessionRobotType,
        [EnumMember(Value = "EnvironmentDeploymentConflict")]
        EnvironmentDeploymentConflict,
        [EnumMember(Value = "ServerConflict")]
        ServerConflict,
        [EnumMember(Value = "ActionAlreadyPerformed")]
        ActionAlreadyPerformed,
        [EnumMember(Value = "UnavailableResources")]
        UnavailableResources,
        [EnumMember(Value = "UserIsDeleted")]
        UserIsDeleted,
        [EnumMember(Value = "UserIsLockedOut")]
        UserIsLockedOut,
        [EnumMember(Value = "ChangePassword")]
        ChangePassword,
        [EnumMember(Value = "PasswordExpired")]
        PasswordExpired,
        [EnumMember(Value = "InvalidPassword")]
        InvalidPassword,
        [EnumMember(Value = "CannotDeleteStaticRole")]
        CannotDeleteStaticRole,
        [EnumMember(Value = "UserNotEditable")]
        UserNotEditable,
        [EnumMember(Value = "DomainUnreachable")]
        DomainUnreachable,
        [EnumMember(Value = "PasswordResetFailed")]
        PasswordResetFailed,
        [EnumMember(Value = "ConfirmEmailFailed")]
        ConfirmEmailFailed,
        [EnumMember(Value = "CannotUsePreviousPassword")]
        CannotUsePreviousPassword,
        [EnumMember(Value = "RoleIsNotEditable")]
        RoleIsNotEditable,
        [EnumMember(Value = "UserNotFoundInDomain")]
        UserNotFoundInDomain,
        [EnumMember(Value = "CannotUpdateUsername")]
        CannotUpdateUsername,
        [EnumMember(Value = "InvalidLoginMethod")]
        InvalidLoginMethod,
        [EnumMember(Value = "InvalidUsernameOrPassword")]
        InvalidUsernameOrPassword,
        [EnumMember(Value = "MultipleMatchingUsers")]
        MultipleMatchingUsers,
        [EnumMember(Value = "CannotCallFromHost")]
        CannotCallFromHost,
        [EnumMember(Value = "CredentialAssetEmptyPasswordForNewUser")]
        CredentialAssetEmptyPasswordForNewUser,
        [EnumMember(Value = "CredentialAssetEmptyPasswordForNewRobot")]
        CredentialAssetEmptyPasswordForNewRobot,
        [EnumMember(Value = "AssetTypeNonUpdatable")]
        AssetTypeNonUpdatable,
        [EnumMember(Value = "AssetNotAvailableForRobot")]
        AssetNotAvailableForRobot,
        [EnumMember(Value = "InvalidCron")]
        InvalidCron,
        [EnumMember(Value = "ScheduleWillNeverRun")]
        ScheduleWillNeverRun,
        [EnumMember(Value = "ScheduleMisfired")]
        ScheduleMisfired,
        [EnumMember(Value = "ScheduleInvalidTimeZone")]
        ScheduleInvalidTimeZone,
        [EnumMember(Value = "DownloadUnavailable")]
        DownloadUnavailable,
        [EnumMember(Value = "CannotConnectToPackagesRepository")]
        CannotConnectToPackagesRepository,
        [EnumMember(Value = "NotSupportedByExternalFeeds")]
        NotSupportedByExternalFeeds,
        [EnumMember(Value = "ErrorDownloading")]
        ErrorDownloading,
        [EnumMember(Value = "InvalidPackageDetails")]
        InvalidPackageDetails,
        [EnumMember(Value = "TenantFeedInUse")]
        TenantFeedInUse,
        [EnumMember(Value = "InvalidProcessKey")]
        InvalidProcessKey,
        [EnumMember(Value = "JobTypeCannotBeStopped")]
        JobTypeCannotBeStopped,
        [EnumMember(Value = "JobCannotBeCancelled")]
        JobCannotBeCancelled,
        [EnumMember(Value = "JobCannotBeTerminated")]
        JobCannotBeTerminated,
        [EnumMember(Value = "VersionNotFound")]
        VersionNotFound,
        [EnumMember(Value = "ProcessNotFound")]
        ProcessNotFound,
        [EnumMember(Value = "HasAttachedProcesses")]
        HasAttachedProcesses,
        [EnumMember(Value = "InvalidExtension")]
        InvalidExtension,
        [EnumMember(Value = "InvalidPackageCount")]
        InvalidPackageCount,
        [EnumMember(Value = "PreviousVersionNotFound")]
        PreviousVersionNotFound,
        [EnumMember(Value = "HasRunningJobs")]
        HasRunningJobs,
        [EnumMember(Value = "TenantNotFound")]
        TenantNotFound,
        [EnumMember(Value = "PendingJobsAlreadyExist")]
        PendingJobsAlreadyExist,
        [EnumMember(Value = "InvalidStartJobRobotIds")]
        InvalidStartJobRobotIds,
        [EnumMember(Value = "UnregisteredCannotStartJobs")]
        UnregisteredCannotStartJobs,
        [EnumMember(Value = "LicenseExpiredCannotStartJobs")]
        LicenseExpiredCannotStartJobs,
        [EnumMember(Value = "InvalidReleaseKey")]
        InvalidReleaseKey,
        [EnumMember(Value = "InvalidPackageVersion")]
        InvalidPackageVersion,
        [EnumMember(Value = "TenantIsDisabled")]
        TenantIsDisabled,
        [EnumMember(Value = "PackageNotFound")]
        PackageNotFound,
        [EnumMember(Value = "NoRobotsAvailable")]
        NoRobotsAvailable,
        [EnumMember(Value = "PathTooLong")]
        PathTooLong,
        [EnumMember(Value = "JobExecutionFaulted")]
        JobExecutionFaulted,
        [EnumMember(Value = "ErrorPackagePublish")]
        ErrorPackagePublish,
        [EnumMember(Value = "CyberArkEditPasswordNotAllowed")]
        CyberArkEditPasswordNotAllowed,
        [EnumMember(Value = "LogMessageNotFound")]
        LogMessageNotFound,
        [EnumMember(Value = "LogRobotNameNotFound")]
        LogRobotNameNotFound,
        [EnumMember(Value = "EncryptionKeyNotFound")]
        EncryptionKeyNotFound,
        [EnumMember(Value = "EncryptionKeyIncorrectFormat")]
        EncryptionKeyIncorrectFormat,
        [EnumMember(Value = "AzureKeyVaultRetrieveIssue")]
        AzureKeyVaultRetrieveIssue,
        [EnumMember(Value = "AzureKeyVaultStoreIssue")]
        AzureKeyVaultStoreIssue,
        [EnumMember(Value = "TransactionReferenceRequired")]
        TransactionReferenceRequired,
        [EnumMember(Value = "InvalidTransactionProgressStatus")]
        InvalidTransactionProgressStatus,
        [EnumMember(Value = "TransactionNotStarted")]
        TransactionNotStarted,
        [EnumMember(Value = "ReviewerNotAvailable")]
        ReviewerNotAvailable,
        [EnumMember(Value = "QueueDefinitionParametersCannotChange")]
        QueueDefinitionParametersCannotChange,
        [EnumMember(Value = "QueueProcessingApplicationException")]
        QueueProcessingApplicationException,
        [EnumMember(Value = "LicenseNotFound")]
        LicenseNotFound,
        [EnumMember(Value = "LicenseExpired")]
        LicenseExpired,
        [EnumMember(Value = "LicenseAlreadyInUse")]
        LicenseAlreadyInUse,
        [EnumMember(Value = "InvalidLicenseFormat")]
        InvalidLicenseFormat,
        [EnumMember(Value = "LicenseLimitExceeded")]
        LicenseLimitExceeded,
        [EnumMember(Value = "UnattendedLicenseLimitExceeded")]
        UnattendedLicenseLimitExceeded,
        [EnumMember(Value = "NonProductionLicenseLimitExceeded")]
        NonProductionLicenseLimitExceeded,
        [EnumMember(Value = "AttendedLicenseLimitExceeded")]
        AttendedLicenseLimitExceeded,
        [EnumMember(Value = "DevelopmentLicenseLimitExceeded")]
        DevelopmentLicenseLimitExceeded,
        [EnumMember(Value = "RobotFailedToAcquireLicense")]
        RobotFailedToAcquireLicense,
        [EnumMember(Value = "NonProductionSlotsLimitExceeded")]
        NonProductionSlotsLimitExceeded,
        [EnumMember(Value = "UnattendedSlotsLimitExceeded")]
        UnattendedSlotsLimitExceeded,
        [EnumMember(Value = "LicenseUnregistered")]
        LicenseUnregistered,
        [EnumMember(Value = "LicenseNotAvailable")]
        LicenseNotAvailable,
        [EnumMember(Value = "NotEnoughAvailableSlots")]
        NotEnoughAvailableSlots,
        [EnumMember(Value = "NotEnoughRuntimeLicenses")]
        NotEnoughRuntimeLicenses,
        [EnumMember(Value = "SlotsExceedLicenseLimit")]
        SlotsExceedLicenseLimit,
        [EnumMember(Value = "NotEnoughAvailableLicenses")]
        NotEnoughAvailableLicenses,
        [EnumMember(Value = "HostLicenseLimitExceeded")]
        HostLicenseLimitExceeded,
        [EnumMember(Value = "NoHostLicense")]
        NoHostLicense,
        [EnumMember(Value = "LicenseNewInvalidArguments")]
        LicenseNewInvalidArguments,
        [EnumMember(Value = "LicenseMachineDisabled")]
        LicenseMachineDisabled,
        [EnumMember(Value = "CannotDisableBusyMachine")]
        CannotDisableBusyMachine,
        [EnumMember(Value = "ArgumentMetadataExtract")]
        ArgumentMetadataExtract,
        [EnumMember(Value = "ArgumentMetadataValidation")]
        ArgumentMetadataValidation,
        [EnumMember(Value = "ArgumentDefinitionExtract")]
        ArgumentDefinitionExtract,
        [EnumMember(Value = "ArgumentValueExtract")]
        ArgumentValueExtract,
        [EnumMember(Value = "ArgumentValidation")]
        ArgumentValidation,
        [EnumMember(Value = "UnknownWebhookEventType")]
        UnknownWebhookEventType,
        [EnumMember(Value = "WebhookQuotaReached")]
        WebhookQuotaReached,
        [EnumMember(Value = "ExecutionMediaStorageUnavailable")]
        ExecutionMediaStorageUnavailable,
        [EnumMember(Value = "ExecutionMediaNotAvailableForJob")]
        ExecutionMediaNotAvailableForJob,
        [EnumMember(Value = "ExecutionMediaContentNotAvailable")]
        ExecutionMediaContentNotAvailable,
        [EnumMember(Value = "ContentLengthTooLarge")]
        ContentLengthTooLarge
    }
}
