/*
 * Maps two sets of named codes to and from the JSON strings used on the wire: failure codes
 * reported for queue items, and the priority levels of a form task create request. Each enum
 * carries Newtonsoft's StringEnumConverter. Whenever Json.NET serializes a property of either
 * type, it writes a string instead of the integer. That string is the member's EnumMember Value,
 * not its C# identifier. When reading, the same converter turns the string back into the member,
 * so the Value texts are the contract both directions share. Every integer value is set
 * explicitly, so it stays the same if members are moved or inserted.
 */
namespace UiPath.Web.Client19_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Net.Http;
    using System.Runtime;
    using System.Runtime.Serialization;
    using Newtonsoft.Json.Serialization;

    /// <summary>
    /// Defines values for FailedQueueItemDtoErrorCode.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FailedQueueItemDtoErrorCode
    {
        /// <summary>
        /// Unknown holds 0, which is also default(FailedQueueItemDtoErrorCode). A non-nullable
        /// field of this type that is never assigned therefore reads as Unknown, and with default
        /// serializer settings it is written as the string "Unknown". Code that checks for "no
        /// error set" must test for Unknown, because the field can never be null.
        /// </summary>
        [EnumMember(Value = "Unknown")]
        Unknown = 0,
        /// <summary>
        /// In both enums, every EnumMember Value equals its member name, so the JSON text and the
        /// identifier match. Renaming only the C# member keeps the wire text unchanged. Editing the
        /// Value string changes what is written and what incoming text is matched against, so the
        /// server side must agree on that text.
        /// </summary>
        [EnumMember(Value = "MultipleErrors")]
        MultipleErrors = 1,
        [EnumMember(Value = "InvalidRequest")]
        InvalidRequest = 2,
        [EnumMember(Value = "NameAlreadyUsed")]
        NameAlreadyUsed = 3,
        /// <summary>
        /// Worked example: casting the integer 4 to this enum yields ItemNotFound. Serializing it
        /// produces the JSON string "ItemNotFound", not the number 4. Reading "ItemNotFound" back
        /// yields the member whose value is 4.
        /// </summary>
        [EnumMember(Value = "ItemNotFound")]
        ItemNotFound = 4,
        [EnumMember(Value = "StringProtectFailed")]
        StringProtectFailed = 5,
        /// <summary>
        /// No member is a flag and the type has no FlagsAttribute, so the numbers are plain
        /// identifiers. Combining codes with bitwise OR does not express two errors. For example,
        /// InvalidRequest | ItemNotFound is 2 | 4 = 6, which is ItemAlreadyExists.
        /// </summary>
        [EnumMember(Value = "ItemAlreadyExists")]
        ItemAlreadyExists = 6,
        [EnumMember(Value = "ErrorDeleting")]
        ErrorDeleting = 7,
        [EnumMember(Value = "ErrorInserting")]
        ErrorInserting = 8,
        [EnumMember(Value = "ErrorUpdating")]
        ErrorUpdating = 9,
        [EnumMember(Value = "ErrorSendingEmail")]
        ErrorSendingEmail = 10,
        [EnumMember(Value = "InvalidArgument")]
        InvalidArgument = 11,
        /// <summary>
        /// The values run from 0 up to 226 without gaps, one per member. Appending a member with
        /// the next number, 227, leaves every existing value unchanged for code that casts or
        /// stores these integers.
        /// </summary>
        [EnumMember(Value = "SqlAcquireLockFailure")]
        SqlAcquireLockFailure = 12,
        [EnumMember(Value = "LibrariesFeedInUse")]
        LibrariesFeedInUse = 13,
        [EnumMember(Value = "HasDependentItems")]
        HasDependentItems = 14,
        [EnumMember(Value = "ItemIsInUse")]
        ItemIsInUse = 15,
        [EnumMember(Value = "ParameterMissing")]
        ParameterMissing = 16,
        [EnumMember(Value = "ParameterInvalid")]
        ParameterInvalid = 17,
        [EnumMember(Value = "DuplicateReference")]
        DuplicateReference = 18,
        [EnumMember(Value = "ForbiddenOperation")]
        ForbiddenOperation = 19,
        /// <summary>
        /// The member count is 227, so an array indexed by (int)code needs length 227 to cover
        /// every defined value. An index computed from a value cast from outside that range would
        /// fall past the end.
        /// </summary>
        [EnumMember(Value = "InvalidUser")]
        InvalidUser = 20,
        [EnumMember(Value = "FeatureDisabled")]
        FeatureDisabled = 21,
        [EnumMember(Value = "OptimisticConcurrency")]
        OptimisticConcurrency = 22,
        [EnumMember(Value = "EncryptionException")]
        EncryptionException = 23,
        [EnumMember(Value = "CannotCreateOrMigrateTenantDb")]
        CannotCreateOrMigrateTenantDb = 24,
        [EnumMember(Value = "TenantIsRequired")]
        TenantIsRequired = 25,
        [EnumMember(Value = "FieldNotEditable")]
        FieldNotEditable = 26,
        [EnumMember(Value = "ServiceUnavailable")]
        ServiceUnavailable = 27,
        [EnumMember(Value = "InvalidAuditRelationship")]
        InvalidAuditRelationship = 28,
        [EnumMember(Value = "InvalidOrganizationUnit")]
        InvalidOrganizationUnit = 29,
        [EnumMember(Value = "RequiredOrganizationUnit")]
        RequiredOrganizationUnit = 30,
        [EnumMember(Value = "OrganizationUnitNotEditable")]
        OrganizationUnitNotEditable = 31,
        /// <summary>
        /// Values 32 to 55 carry names about machines, robots and sessions. That grouping exists
        /// only in the names: nothing in this enum ties a code to a particular request, resource or
        /// HTTP status.
        /// </summary>
        [EnumMember(Value = "MachineAlreadyPairedWithDifferentLicenseKey")]
        MachineAlreadyPairedWithDifferentLicenseKey = 32,
        [EnumMember(Value = "NoAvailableLicenses")]
        NoAvailableLicenses = 33,
        [EnumMember(Value = "HasAttachedRobots")]
        HasAttachedRobots = 34,
        [EnumMember(Value = "InvalidMachineKey")]
        InvalidMachineKey = 35,
        [EnumMember(Value = "MachineNameRequired")]
        MachineNameRequired = 36,
        [EnumMember(Value = "UserNameRequired")]
        UserNameRequired = 37,
        [EnumMember(Value = "CannotDeleteBusyRobot")]
        CannotDeleteBusyRobot = 38,
        [EnumMember(Value = "MachineNameCannotChange")]
        MachineNameCannotChange = 39,
        [EnumMember(Value = "MachineLicenseCannotChange")]
        MachineLicenseCannotChange = 40,
        /// <summary>
        /// Enum.IsDefined(typeof(FailedQueueItemDtoErrorCode), 41) is true because 41 is
        /// CannotUpdateBusyRobot. It is false for 300, even though a cast from 300 still compiles
        /// and runs. Code receiving raw integers has to check this itself.
        /// </summary>
        [EnumMember(Value = "CannotUpdateBusyRobot")]
        CannotUpdateBusyRobot = 41,
        [EnumMember(Value = "MachineTypeCannotChange")]
        MachineTypeCannotChange = 42,
        [EnumMember(Value = "UserNameInvalid")]
        UserNameInvalid = 43,
        [EnumMember(Value = "SessionAlreadyActive")]
        SessionAlreadyActive = 44,
        [EnumMember(Value = "CannotAssignMachineToFloatingRobot")]
        CannotAssignMachineToFloatingRobot = 45,
        [EnumMember(Value = "CannotUpdateRobotHostingType")]
        CannotUpdateRobotHostingType = 46,
        [EnumMember(Value = "CannotAssignMachineTemplateToStandardRobot")]
        CannotAssignMachineTemplateToStandardRobot = 47,
        [EnumMember(Value = "CannotUpdateActiveSession")]
        CannotUpdateActiveSession = 48,
        [EnumMember(Value = "MachineTemplateUniqueLicenseKey")]
        MachineTemplateUniqueLicenseKey = 49,
        [EnumMember(Value = "InvalidMachineId")]
        InvalidMachineId = 50,
        [EnumMember(Value = "InvalidNonProductionMachineSlots")]
        InvalidNonProductionMachineSlots = 51,
        [EnumMember(Value = "InvalidUnattendedMachineSlots")]
        InvalidUnattendedMachineSlots = 52,
        [EnumMember(Value = "DisconnectedRobot")]
        DisconnectedRobot = 53,
        [EnumMember(Value = "UnresponsiveRobot")]
        UnresponsiveRobot = 54,
        [EnumMember(Value = "UnsupportedFloatingSessionRobotType")]
        UnsupportedFloatingSessionRobotType = 55,
        [EnumMember(Value = "EnvironmentDeploymentConflict")]
        EnvironmentDeploymentConflict = 56,
        [EnumMember(Value = "ServerConflict")]
        ServerConflict = 57,
        [EnumMember(Value = "ActionAlreadyPerformed")]
        ActionAlreadyPerformed = 58,
        [EnumMember(Value = "UnavailableResources")]
        UnavailableResources = 59,
        [EnumMember(Value = "UserIsDeleted")]
        UserIsDeleted = 60,
        [EnumMember(Value = "UserIsLockedOut")]
        UserIsLockedOut = 61,
        [EnumMember(Value = "ChangePassword")]
        ChangePassword = 62,
        [EnumMember(Value = "PasswordExpired")]
        PasswordExpired = 63,
        [EnumMember(Value = "InvalidPassword")]
        InvalidPassword = 64,
        [EnumMember(Value = "CannotDeleteStaticRole")]
        CannotDeleteStaticRole = 65,
        /// <summary>
        /// The Value strings here are case-sensitive text as written. When comparing a code taken
        /// from raw JSON against these members, the exact casing "UserIsDeleted" is what
        /// serialization produces for 60.
        /// </summary>
        [EnumMember(Value = "UserNotEditable")]
        UserNotEditable = 66,
        [EnumMember(Value = "DomainUnreachable")]
        DomainUnreachable = 67,
        [EnumMember(Value = "PasswordResetFailed")]
        PasswordResetFailed = 68,
        [EnumMember(Value = "ConfirmEmailFailed")]
        ConfirmEmailFailed = 69,
        [EnumMember(Value = "CannotUsePreviousPassword")]
        CannotUsePreviousPassword = 70,
        [EnumMember(Value = "RoleIsNotEditable")]
        RoleIsNotEditable = 71,
        [EnumMember(Value = "UserNotFoundInDomain")]
        UserNotFoundInDomain = 72,
        [EnumMember(Value = "CannotUpdateUsername")]
        CannotUpdateUsername = 73,
        [EnumMember(Value = "InvalidLoginMethod")]
        InvalidLoginMethod = 74,
        [EnumMember(Value = "InvalidUsernameOrPassword")]
        InvalidUsernameOrPassword = 75,
        [EnumMember(Value = "MultipleMatchingUsers")]
        MultipleMatchingUsers = 76,
        [EnumMember(Value = "CannotCallFromHost")]
        CannotCallFromHost = 77,
        [EnumMember(Value = "CreateNotAllowed")]
        CreateNotAllowed = 78,
        [EnumMember(Value = "ProvisionError")]
        ProvisionError = 79,
        [EnumMember(Value = "CredentialAssetEmptyPasswordForNewUser")]
        CredentialAssetEmptyPasswordForNewUser = 80,
        [EnumMember(Value = "CredentialAssetEmptyForNewRobot")]
        CredentialAssetEmptyForNewRobot = 81,
        [EnumMember(Value = "AssetTypeNonUpdatable")]
        AssetTypeNonUpdatable = 82,
        [EnumMember(Value = "AssetNotAvailableForRobot")]
        AssetNotAvailableForRobot = 83,
        /// <summary>
        /// The integers 84 to 91 sit together under schedule-related names. Code that switches on
        /// this enum gets no compiler warning for an unhandled member, so a switch written over a
        /// subset falls to its default branch for every other code.
        /// </summary>
        [EnumMember(Value = "InvalidCron")]
        InvalidCron = 84,
        [EnumMember(Value = "ScheduleWillNeverRun")]
        ScheduleWillNeverRun = 85,
        [EnumMember(Value = "ScheduleMisfired")]
        ScheduleMisfired = 86,
        [EnumMember(Value = "ScheduleInvalidTimeZone")]
        ScheduleInvalidTimeZone = 87,
        [EnumMember(Value = "InvalidScheduleKey")]
        InvalidScheduleKey = 88,
        [EnumMember(Value = "ScheduleIsNotEnabled")]
        ScheduleIsNotEnabled = 89,
        [EnumMember(Value = "ScheduleNotAssociatedWithAQueue")]
        ScheduleNotAssociatedWithAQueue = 90,
        [EnumMember(Value = "ScheduleCannotBeAssociatedWithAQueue")]
        ScheduleCannotBeAssociatedWithAQueue = 91,
        [EnumMember(Value = "DownloadUnavailable")]
        DownloadUnavailable = 92,
        [EnumMember(Value = "CannotConnectToPackagesRepository")]
        CannotConnectToPackagesRepository = 93,
        [EnumMember(Value = "NotSupportedByExternalFeeds")]
        NotSupportedByExternalFeeds = 94,
        [EnumMember(Value = "ErrorDownloading")]
        ErrorDownloading = 95,
        [EnumMember(Value = "InvalidPackageDetails")]
        InvalidPackageDetails = 96,
        [EnumMember(Value = "TenantFeedInUse")]
        TenantFeedInUse = 97,
        [EnumMember(Value = "InvalidProcessKey")]
        InvalidProcessKey = 98,
        [EnumMember(Value = "JobTypeCannotBeStopped")]
        JobTypeCannotBeStopped = 99,
        [EnumMember(Value = "JobCannotBeCancelled")]
        JobCannotBeCancelled = 100,
        [EnumMember(Value = "JobCannotBeTerminated")]
        JobCannotBeTerminated = 101,
        [EnumMember(Value = "VersionNotFound")]
        VersionNotFound = 102,
        [EnumMember(Value = "ProcessNotFound")]
        ProcessNotFound = 103,
        [EnumMember(Value = "HasAttachedProcesses")]
        HasAttachedProcesses = 104,
        [EnumMember(Value = "InvalidExtension")]
        InvalidExtension = 105,
        [EnumMember(Value = "InvalidPackageCount")]
        InvalidPackageCount = 106,
        [EnumMember(Value = "PreviousVersionNotFound")]
        PreviousVersionNotFound = 107,
        [EnumMember(Value = "HasRunningJobs")]
        HasRunningJobs = 108,
        [EnumMember(Value = "TenantNotFound")]
        TenantNotFound = 109,
        [EnumMember(Value = "PendingJobsAlreadyExist")]
        PendingJobsAlreadyExist = 110,
        [EnumMember(Value = "InvalidStartJobRobotIds")]
        InvalidStartJobRobotIds = 111,
        [EnumMember(Value = "UnregisteredCannotStartJobs")]
        UnregisteredCannotStartJobs = 112,
        [EnumMember(Value = "LicenseExpiredCannotStartJobs")]
        LicenseExpiredCannotStartJobs = 113,
        /// <summary>
        /// With the converter attached to the type itself, every property declared as
        /// FailedQueueItemDtoErrorCode is written as a string. No per-property attribute is needed,
        /// and this holds even if a serializer has no converters configured.
        /// </summary>
        [EnumMember(Value = "InvalidReleaseKey")]
        InvalidReleaseKey = 114,
        [EnumMember(Value = "InvalidPackageVersion")]
        InvalidPackageVersion = 115,
        [EnumMember(Value = "TenantIsDisabled")]
        TenantIsDisabled = 116,
        [EnumMember(Value = "PackageNotFound")]
        PackageNotFound = 117,
        [EnumMember(Value = "NoRobotsAvailable")]
        NoRobotsAvailable = 118,
        [EnumMember(Value = "PathTooLong")]
        PathTooLong = 119,
        [EnumMember(Value = "JobExecutionFaulted")]
        JobExecutionFaulted = 120,
        [EnumMember(Value = "InvalidJobIdOrRobotKey")]
        InvalidJobIdOrRobotKey = 121,
        [EnumMember(Value = "InvalidJobStateForSuspend")]
        InvalidJobStateForSuspend = 122,
        [EnumMember(Value = "JobNotFoundByPersistenceId")]
        JobNotFoundByPersistenceId = 123,
        [EnumMember(Value = "ErrorPackagePublish")]
        ErrorPackagePublish = 124,
        [EnumMember(Value = "ErrorSavingPackageDefinition")]
        ErrorSavingPackageDefinition = 125,
        [EnumMember(Value = "MaxNumberJobsAlreadyExist")]
        MaxNumberJobsAlreadyExist = 126,
        /// <summary>
        /// The Value text is matched letter for letter. "HasSlaEnabedQueuesAssociated" is therefore
        /// exactly what is sent for 127, and exactly what incoming JSON must contain to map back to
        /// 127.
        /// </summary>
        [EnumMember(Value = "HasSlaEnabedQueuesAssociated")]
        HasSlaEnabedQueuesAssociated = 127,
        [EnumMember(Value = "CyberArkEditPasswordNotAllowed")]
        CyberArkEditPasswordNotAllowed = 128,
        [EnumMember(Value = "LogMessageNotFound")]
        LogMessageNotFound = 129,
        [EnumMember(Value = "LogRobotNameNotFound")]
        LogRobotNameNotFound = 130,
        [EnumMember(Value = "EncryptionKeyNotFound")]
        EncryptionKeyNotFound = 131,
        [EnumMember(Value = "EncryptionKeyIncorrectFormat")]
        EncryptionKeyIncorrectFormat = 132,
        [EnumMember(Value = "AzureKeyVaultRetrieveIssue")]
        AzureKeyVaultRetrieveIssue = 133,
        [EnumMember(Value = "AzureKeyVaultStoreIssue")]
        AzureKeyVaultStoreIssue = 134,
        [EnumMember(Value = "TransactionReferenceRequired")]
        TransactionReferenceRequired = 135,
        [EnumMember(Value = "InvalidTransactionProgressStatus")]
        InvalidTransactionProgressStatus = 136,
        [EnumMember(Value = "TransactionNotStarted")]
        TransactionNotStarted = 137,
        [EnumMember(Value = "ReviewerNotAvailable")]
        ReviewerNotAvailable = 138,
        [EnumMember(Value = "QueueDefinitionParametersCannotChange")]
        QueueDefinitionParametersCannotChange = 139,
        /// <summary>
        /// Names 135 to 148 refer to transactions, queues and SLA. Reading one of them from JSON
        /// yields only the enum value: no message, item reference or other detail travels with it
        /// in this type.
        /// </summary>
        [EnumMember(Value = "QueueProcessingApplicationException")]
        QueueProcessingApplicationException = 140,
        [EnumMember(Value = "QueueItemSchemaViolationException")]
        QueueItemSchemaViolationException = 141,
        [EnumMember(Value = "InvalidQueueSchemaDefinition")]
        InvalidQueueSchemaDefinition = 142,
        [EnumMember(Value = "InvalidQueueSchemaDefinitionChange")]
        InvalidQueueSchemaDefinitionChange = 143,
        [EnumMember(Value = "InvalidQueueSchemaType")]
        InvalidQueueSchemaType = 144,
        [EnumMember(Value = "QueueSchemaDefinitionNotFound")]
        QueueSchemaDefinitionNotFound = 145,
        [EnumMember(Value = "SlaEnableQueueDefinitionFailure")]
        SlaEnableQueueDefinitionFailure = 146,
        [EnumMember(Value = "QueueSlaAtPredictedRisk")]
        QueueSlaAtPredictedRisk = 147,
        [EnumMember(Value = "QueueSlaPredictedBreach")]
        QueueSlaPredictedBreach = 148,
        /// <summary>
        /// Members 149 through 171 are named for licenses, slots and machines. The converter treats
        /// each one only as a string and a number. It applies no rule linking, for example,
        /// LicenseExpired (150) with LicenseExpiredCannotStartJobs (113).
        /// </summary>
        [EnumMember(Value = "LicenseNotFound")]
        LicenseNotFound = 149,
        [EnumMember(Value = "LicenseExpired")]
        LicenseExpired = 150,
        [EnumMember(Value = "LicenseAlreadyInUse")]
        LicenseAlreadyInUse = 151,
        [EnumMember(Value = "InvalidLicenseFormat")]
        InvalidLicenseFormat = 152,
        [EnumMember(Value = "LicenseLimitExceeded")]
        LicenseLimitExceeded = 153,
        [EnumMember(Value = "UnattendedLicenseLimitExceeded")]
        UnattendedLicenseLimitExceeded = 154,
        [EnumMember(Value = "NonProductionLicenseLimitExceeded")]
        NonProductionLicenseLimitExceeded = 155,
        [EnumMember(Value = "AttendedLicenseLimitExceeded")]
        AttendedLicenseLimitExceeded = 156,
        [EnumMember(Value = "DevelopmentLicenseLimitExceeded")]
        DevelopmentLicenseLimitExceeded = 157,
        [EnumMember(Value = "RobotFailedToAcquireLicense")]
        RobotFailedToAcquireLicense = 158,
        [EnumMember(Value = "NonProductionSlotsLimitExceeded")]
        NonProductionSlotsLimitExceeded = 159,
        [EnumMember(Value = "UnattendedSlotsLimitExceeded")]
        UnattendedSlotsLimitExceeded = 160,
        [EnumMember(Value = "LicenseUnregistered")]
        LicenseUnregistered = 161,
        [EnumMember(Value = "LicenseNotAvailable")]
        LicenseNotAvailable = 162,
        [EnumMember(Value = "NotEnoughAvailableSlots")]
        NotEnoughAvailableSlots = 163,
        [EnumMember(Value = "NotEnoughRuntimeLicenses")]
        NotEnoughRuntimeLicenses = 164,
        [EnumMember(Value = "SlotsExceedLicenseLimit")]
        SlotsExceedLicenseLimit = 165,
        [EnumMember(Value = "NotEnoughAvailableLicenses")]
        NotEnoughAvailableLicenses = 166,
        [EnumMember(Value = "HostLicenseLimitExceeded")]
        HostLicenseLimitExceeded = 167,
        [EnumMember(Value = "NoHostLicense")]
        NoHostLicense = 168,
        [EnumMember(Value = "LicenseNewInvalidArguments")]
        LicenseNewInvalidArguments = 169,
        [EnumMember(Value = "LicenseMachineDisabled")]
        LicenseMachineDisabled = 170,
        [EnumMember(Value = "CannotDisableBusyMachine")]
        CannotDisableBusyMachine = 171,
        /// <summary>
        /// Values 172 to 176 form the argument-named run. Their order in the enum has no effect on
        /// serialization, which depends only on each member's Value text and, for casts, its
        /// explicit integer.
        /// </summary>
        [EnumMember(Value = "ArgumentMetadataExtract")]
        ArgumentMetadataExtract = 172,
        [EnumMember(Value = "ArgumentMetadataValidation")]
        ArgumentMetadataValidation = 173,
        [EnumMember(Value = "ArgumentDefinitionExtract")]
        ArgumentDefinitionExtract = 174,
        [EnumMember(Value = "ArgumentValueExtract")]
        ArgumentValueExtract = 175,
        [EnumMember(Value = "ArgumentValidation")]
        ArgumentValidation = 176,
        [EnumMember(Value = "UnknownWebhookEventType")]
        UnknownWebhookEventType = 177,
        /// <summary>
        /// When Json.NET reads a string that matches no Value and no member name,
        /// StringEnumConverter raises a JsonSerializationException. Deserialization then fails
        /// rather than falling back to Unknown.
        /// </summary>
        [EnumMember(Value = "WebhookQuotaReached")]
        WebhookQuotaReached = 178,
        [EnumMember(Value = "ExecutionMediaStorageUnavailable")]
        ExecutionMediaStorageUnavailable = 179,
        [EnumMember(Value = "ExecutionMediaNotAvailableForJob")]
        ExecutionMediaNotAvailableForJob = 180,
        [EnumMember(Value = "ExecutionMediaContentNotAvailable")]
        ExecutionMediaContentNotAvailable = 181,
        [EnumMember(Value = "CannotDeleteDefaultCredentialStore")]
        CannotDeleteDefaultCredentialStore = 182,
        [EnumMember(Value = "CredentialStoreNotFound")]
        CredentialStoreNotFound = 183,
        [EnumMember(Value = "UnknownCredentialStoreType")]
        UnknownCredentialStoreType = 184,
        [EnumMember(Value = "InvalidCredentialStoreConfiguration")]
        InvalidCredentialStoreConfiguration = 185,
        [EnumMember(Value = "FailedToReadFromCredentialStore")]
        FailedToReadFromCredentialStore = 186,
        [EnumMember(Value = "FailedToWriteToCredentialStore")]
        FailedToWriteToCredentialStore = 187,
        [EnumMember(Value = "CannotDeleteNonEmptyCredentialStore")]
        CannotDeleteNonEmptyCredentialStore = 188,
        [EnumMember(Value = "ContentLengthTooLarge")]
        ContentLengthTooLarge = 189,
        /// <summary>
        /// Values 190 to 197 carry task and form names. Like every member here, each has a single
        /// wire string, so two codes can never share a JSON text, and reading a text back always
        /// selects one member.
        /// </summary>
        [EnumMember(Value = "TaskAssignmentError")]
        TaskAssignmentError = 190,
        [EnumMember(Value = "TaskCompletionError")]
        TaskCompletionError = 191,
        [EnumMember(Value = "TaskAssigneeMismatchError")]
        TaskAssigneeMismatchError = 192,
        [EnumMember(Value = "TaskFormInvalidFormLayout")]
        TaskFormInvalidFormLayout = 193,
        [EnumMember(Value = "TaskFormInvalidFormPayload")]
        TaskFormInvalidFormPayload = 194,
        [EnumMember(Value = "TaskFormMultipleActions")]
        TaskFormMultipleActions = 195,
        [EnumMember(Value = "TaskFormNoAction")]
        TaskFormNoAction = 196,
        [EnumMember(Value = "TaskFormInvalidAction")]
        TaskFormInvalidAction = 197,
        [EnumMember(Value = "InvalidSecureStoreContext")]
        InvalidSecureStoreContext = 198,
        [EnumMember(Value = "MailSmtpSettingsError")]
        MailSmtpSettingsError = 199,
        [EnumMember(Value = "CannotDeleteCalendarWhenUsedBySchedule")]
        CannotDeleteCalendarWhenUsedBySchedule = 200,
        /// <summary>
        /// The run 201 to 212 shares the IdentityServer prefix in both the identifier and the
        /// Value. Prefix matching on the serialized string therefore groups the same members as
        /// prefix matching on the C# names.
        /// </summary>
        [EnumMember(Value = "IdentityServerApiError")]
        IdentityServerApiError = 201,
        [EnumMember(Value = "IdentityServerTenantCreateError")]
        IdentityServerTenantCreateError = 202,
        [EnumMember(Value = "IdentityServerTenantDeleteError")]
        IdentityServerTenantDeleteError = 203,
        [EnumMember(Value = "IdentityServerTenantUpdateError")]
        IdentityServerTenantUpdateError = 204,
        [EnumMember(Value = "IdentityServerDescoveryError")]
        IdentityServerDescoveryError = 205,
        [EnumMember(Value = "IdentityServerMessageTemplateGetError")]
        IdentityServerMessageTemplateGetError = 206,
        [EnumMember(Value = "IdentityServerMessageTemplateUpdateError")]
        IdentityServerMessageTemplateUpdateError = 207,
        [EnumMember(Value = "IdentityServerUserGetError")]
        IdentityServerUserGetError = 208,
        [EnumMember(Value = "IdentityServerUserDeleteError")]
        IdentityServerUserDeleteError = 209,
        [EnumMember(Value = "IdentityServerUserCreateError")]
        IdentityServerUserCreateError = 210,
        [EnumMember(Value = "IdentityServerUserUpdateError")]
        IdentityServerUserUpdateError = 211,
        [EnumMember(Value = "IdentityServerUserChangePasswordError")]
        IdentityServerUserChangePasswordError = 212,
        /// <summary>
        /// Values 213 to 225 are named for folders and assignments. Adding a member inside this run
        /// with an unused number keeps all existing integers intact, because none of them is
        /// implied by position.
        /// </summary>
        [EnumMember(Value = "MandatoryPropertiesForRootFolderNotSpecified")]
        MandatoryPropertiesForRootFolderNotSpecified = 213,
        [EnumMember(Value = "IncompatibleFolderProperties")]
        IncompatibleFolderProperties = 214,
        [EnumMember(Value = "NoHierarchyAllowedForClassicFolders")]
        NoHierarchyAllowedForClassicFolders = 215,
        [EnumMember(Value = "MaximumFolderHierarchyDepthReached")]
        MaximumFolderHierarchyDepthReached = 216,
        [EnumMember(Value = "CannotChangeRobotProvisionType")]
        CannotChangeRobotProvisionType = 217,
        [EnumMember(Value = "CannotChangeFolderPermissionModel")]
        CannotChangeFolderPermissionModel = 218,
        [EnumMember(Value = "CannotEditFolderParent")]
        CannotEditFolderParent = 219,
        [EnumMember(Value = "EntitiesRequiredForAssignmentNotFound")]
        EntitiesRequiredForAssignmentNotFound = 220,
        [EnumMember(Value = "CannotAssignRolesToNonFineGrainedFolders")]
        CannotAssignRolesToNonFineGrainedFolders = 221,
        [EnumMember(Value = "InvalidFolderDisplayName")]
        InvalidFolderDisplayName = 222,
        [EnumMember(Value = "AssociationAlreadyExists")]
        AssociationAlreadyExists = 223,
        [EnumMember(Value = "UserDoesNotHaveAccessToFolder")]
        UserDoesNotHaveAccessToFolder = 224,
        [EnumMember(Value = "CannotChangeRobotUserFolderAssignments")]
        CannotChangeRobotUserFolderAssignments = 225,
        /// <summary>
        /// MaintenanceActive is the last and highest value, 226, and has no trailing comma. A
        /// member added after it requires a comma here first. The enum's underlying type is int,
        /// since no other base type is declared.
        /// </summary>
        [EnumMember(Value = "MaintenanceActive")]
        MaintenanceActive = 226
    }
    /// <summary>
    /// Defines values for FormTaskCreateRequestPriority.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FormTaskCreateRequestPriority
    {
        /// <summary>
        /// FormTaskCreateRequestPriority is serialized the same way as the error codes, so Low is
        /// written as "Low". Its value 0 makes Low the default. A request whose priority is never
        /// set is therefore written as "Low" with default serializer settings, not left empty.
        /// </summary>
        [EnumMember(Value = "Low")]
        Low = 0,
        /// <summary>
        /// The values rise in declaration order: Low 0, Medium 1, High 2, Critical 3. Comparing
        /// members with &lt; or &gt; orders them by that sequence; for example, High &gt; Medium is
        /// true because 2 &gt; 1.
        /// </summary>
        [EnumMember(Value = "Medium")]
        Medium = 1,
        /// <summary>
        /// Because the integer order matters for such comparisons, changing these numbers or
        /// inserting a level between existing ones with a reused number would change the result of
        /// every ordering check on this type.
        /// </summary>
        [EnumMember(Value = "High")]
        High = 2,
        /// <summary>
        /// Critical = 3 is the top value. An integer outside 0 to 3 cast to this type is not a
        /// named member: Enum.IsDefined returns false for it and it has no EnumMember text.
        /// </summary>
        [EnumMember(Value = "Critical")]
        Critical = 3
    }
}
