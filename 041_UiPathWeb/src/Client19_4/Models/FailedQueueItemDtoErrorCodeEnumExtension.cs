/*
 * Converts FailedQueueItemDtoErrorCode values to and from text using two hand-written lookup
 * tables kept in the same order. The nullable ToSerializedValue overload screens out null and
 * passes the rest to the non-nullable overload. That overload's enum switch returns a literal
 * spelled exactly like the member name. ParseFailedQueueItemDtoErrorCode runs the reverse string
 * switch and yields the matching member. Both directions return null instead of throwing when
 * nothing matches, so callers must check the result. A member added to one switch must also be
 * added to the other, or the text no longer round-trips.
 */
namespace UiPath.Web.Client19_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Net.Http;

    /// <summary>
    /// The class is static because C# allows extension methods only inside non-generic static
    /// classes. That is what lets callers write code.ToSerializedValue() or
    /// text.ParseFailedQueueItemDtoErrorCode() instead of naming the class. Being internal, these
    /// helpers are visible only inside this assembly. The class has no fields, so each result
    /// depends only on the argument passed in, and no setup or call order is needed.
    /// </summary>
    internal static class FailedQueueItemDtoErrorCodeEnumExtension
    {
        /// <summary>
        /// Entry point for an optional error code, such as a value typed
        /// FailedQueueItemDtoErrorCode?. It adds only a null check on top of the non-nullable
        /// overload, so a missing code becomes a null string rather than an exception. Example:
        /// (FailedQueueItemDtoErrorCode?)null returns null, while a nullable holding MultipleErrors
        /// returns "MultipleErrors". The parameter is the nullable struct, so overload resolution
        /// picks this method whenever the receiver is nullable, even when it currently holds a
        /// value.
        /// </summary>
        internal static string ToSerializedValue(this FailedQueueItemDtoErrorCode? value)
        {
            // The explicit cast unwraps the nullable, and it would throw InvalidOperationException
            // on null; the comparison before it is what prevents that. The cast also controls
            // which overload is called. Calling value.ToSerializedValue() on the nullable itself
            // would bind back to this same method and recurse until the stack ran out. The cast
            // result has the plain enum type and binds to the switch-based overload below. Trace:
            // a nullable holding ItemNotFound is not null, casts to ItemNotFound, and the switch
            // returns "ItemNotFound".
            return value == null ? null : ((FailedQueueItemDtoErrorCode)value).ToSerializedValue();
        }

        /// <summary>
        /// Maps one enum member to its text. For every listed case, the result matches the member's
        /// identifier character for character, capitalisation included. That text can go straight
        /// back into ParseFailedQueueItemDtoErrorCode to recover the same member. A value that
        /// matches no case falls out of the switch and gets null. An example is an integer cast to
        /// FailedQueueItemDtoErrorCode that no listed member has. Callers that need a non-null
        /// string must handle that result.
        /// </summary>
        internal static string ToSerializedValue(this FailedQueueItemDtoErrorCode value)
        {
            // Every case returns directly, so no case needs a break and none can fall through into
            // the next one. Case order has no effect on the result; the list follows the same
            // order as the parse switch so the two can be compared side by side. The compiler
            // rejects two labels for the same member, so an accidental duplicate will not build.
            // The compiler does not require a case for each member, though, so an omission builds
            // fine and only shows up as a null result at run time.
            switch( value )
            {
                // Unknown is an ordinary member in this table and serializes to the literal
                // "Unknown" like any other. It is separate from the null the method returns when
                // nothing matches. A null result means the value had no case here, while "Unknown"
                // means the caller really held the Unknown member. Callers can tell the two apart
                // by checking for null before reading the text.
                case FailedQueueItemDtoErrorCode.Unknown:
                    // Each return hands back a string literal, and C# interns literals, so
                    // repeated calls return the same string instance without allocating. Callers
                    // should still compare results with string equality, not reference equality.
                    // Text built at run time is a different instance even when its characters are
                    // identical.
                    return "Unknown";
                case FailedQueueItemDtoErrorCode.MultipleErrors:
                    return "MultipleErrors";
                case FailedQueueItemDtoErrorCode.InvalidRequest:
                    return "InvalidRequest";
                // The literal on each return line is the contract with the parse switch below.
                // Suppose "NameAlreadyUsed" were renamed here without changing the matching label
                // in ParseFailedQueueItemDtoErrorCode. The enum-to-text direction would then
                // produce a string the text-to-enum direction no longer recognises, and a round
                // trip of NameAlreadyUsed would come back as null. Renaming the enum member itself
                // is caught by the compiler on both sides, but the literals are checked against
                // nothing.
                case FailedQueueItemDtoErrorCode.NameAlreadyUsed:
                    return "NameAlreadyUsed";
                case FailedQueueItemDtoErrorCode.ItemNotFound:
                    return "ItemNotFound";
                case FailedQueueItemDtoErrorCode.StringProtectFailed:
                    return "StringProtectFailed";
                case FailedQueueItemDtoErrorCode.ItemAlreadyExists:
                    return "ItemAlreadyExists";
                case FailedQueueItemDtoErrorCode.ErrorDeleting:
                    return "ErrorDeleting";
                case FailedQueueItemDtoErrorCode.ErrorInserting:
                    return "ErrorInserting";
                case FailedQueueItemDtoErrorCode.ErrorUpdating:
                    return "ErrorUpdating";
                case FailedQueueItemDtoErrorCode.ErrorSendingEmail:
                    return "ErrorSendingEmail";
                case FailedQueueItemDtoErrorCode.InvalidArgument:
                    return "InvalidArgument";
                // Every literal in this table is made only of letters, with no spaces, digits or
                // punctuation. The returned text can therefore be placed in JSON or a query string
                // without escaping.
                case FailedQueueItemDtoErrorCode.SqlAcquireLockFailure:
                    return "SqlAcquireLockFailure";
                case FailedQueueItemDtoErrorCode.LibrariesFeedInUse:
                    return "LibrariesFeedInUse";
                case FailedQueueItemDtoErrorCode.HasDependentItems:
                    return "HasDependentItems";
                case FailedQueueItemDtoErrorCode.ItemIsInUse:
                    return "ItemIsInUse";
                case FailedQueueItemDtoErrorCode.ParameterMissing:
                    return "ParameterMissing";
                case FailedQueueItemDtoErrorCode.ParameterInvalid:
                    return "ParameterInvalid";
                case FailedQueueItemDtoErrorCode.DuplicateReference:
                    return "DuplicateReference";
                case FailedQueueItemDtoErrorCode.ForbiddenOperation:
                    return "ForbiddenOperation";
                case FailedQueueItemDtoErrorCode.InvalidUser:
                    return "InvalidUser";
                case FailedQueueItemDtoErrorCode.FeatureDisabled:
                    return "FeatureDisabled";
                case FailedQueueItemDtoErrorCode.OptimisticConcurrency:
                    return "OptimisticConcurrency";
                case FailedQueueItemDtoErrorCode.EncryptionException:
                    return "EncryptionException";
                case FailedQueueItemDtoErrorCode.CannotCreateOrMigrateTenantDb:
                    return "CannotCreateOrMigrateTenantDb";
                case FailedQueueItemDtoErrorCode.TenantIsRequired:
                    return "TenantIsRequired";
                case FailedQueueItemDtoErrorCode.InvalidAuditRelationship:
                    return "InvalidAuditRelationship";
                case FailedQueueItemDtoErrorCode.InvalidOrganizationUnit:
                    return "InvalidOrganizationUnit";
                case FailedQueueItemDtoErrorCode.RequiredOrganizationUnit:
                    return "RequiredOrganizationUnit";
                case FailedQueueItemDtoErrorCode.OrganizationUnitNotEditable:
                    return "OrganizationUnitNotEditable";
                // Long literals like this one are still single constant strings. The method does
                // no formatting, concatenation or truncation, so the text for each member is fixed
                // and fully spelled out.
                case FailedQueueItemDtoErrorCode.MachineAlreadyPairedWithDifferentLicenseKey:
                    return "MachineAlreadyPairedWithDifferentLicenseKey";
                case FailedQueueItemDtoErrorCode.NoAvailableLicenses:
                    return "NoAvailableLicenses";
                case FailedQueueItemDtoErrorCode.HasAttachedRobots:
                    return "HasAttachedRobots";
                case FailedQueueItemDtoErrorCode.InvalidMachineKey:
                    return "InvalidMachineKey";
                case FailedQueueItemDtoErrorCode.MachineNameRequired:
                    return "MachineNameRequired";
                case FailedQueueItemDtoErrorCode.UserNameRequired:
                    return "UserNameRequired";
                case FailedQueueItemDtoErrorCode.CannotDeleteBusyRobot:
                    return "CannotDeleteBusyRobot";
                case FailedQueueItemDtoErrorCode.MachineNameCannotChange:
                    return "MachineNameCannotChange";
                case FailedQueueItemDtoErrorCode.MachineLicenseCannotChange:
                    return "MachineLicenseCannotChange";
                case FailedQueueItemDtoErrorCode.CannotUpdateBusyRobot:
                    return "CannotUpdateBusyRobot";
                case FailedQueueItemDtoErrorCode.MachineTypeCannotChange:
                    return "MachineTypeCannotChange";
                case FailedQueueItemDtoErrorCode.UserNameInvalid:
                    return "UserNameInvalid";
                case FailedQueueItemDtoErrorCode.SessionAlreadyActive:
                    return "SessionAlreadyActive";
                case FailedQueueItemDtoErrorCode.CannotAssignMachineToFloatingRobot:
                    return "CannotAssignMachineToFloatingRobot";
                case FailedQueueItemDtoErrorCode.CannotUpdateRobotHostingType:
                    return "CannotUpdateRobotHostingType";
                case FailedQueueItemDtoErrorCode.CannotAssignMachineTemplateToStandardRobot:
                    return "CannotAssignMachineTemplateToStandardRobot";
                case FailedQueueItemDtoErrorCode.CannotUpdateActiveSession:
                    return "CannotUpdateActiveSession";
                case FailedQueueItemDtoErrorCode.MachineTemplateUniqueLicenseKey:
                    return "MachineTemplateUniqueLicenseKey";
                case FailedQueueItemDtoErrorCode.InvalidMachineId:
                    return "InvalidMachineId";
                case FailedQueueItemDtoErrorCode.InvalidNonProductionMachineSlots:
                    return "InvalidNonProductionMachineSlots";
                case FailedQueueItemDtoErrorCode.InvalidUnattendedMachineSlots:
                    return "InvalidUnattendedMachineSlots";
                case FailedQueueItemDtoErrorCode.DisconnectedRobot:
                    return "DisconnectedRobot";
                // The text keeps the capital R in "UnResponsiveRobot", exactly as the member is
                // spelled. Rewriting it as "UnresponsiveRobot" here would make serialized values
                // that the parse switch, which matches exact characters, can no longer read back.
                case FailedQueueItemDtoErrorCode.UnResponsiveRobot:
                    return "UnResponsiveRobot";
                case FailedQueueItemDtoErrorCode.UnsupportedFloatingSessionRobotType:
                    return "UnsupportedFloatingSessionRobotType";
                case FailedQueueItemDtoErrorCode.EnvironmentDeploymentConflict:
                    return "EnvironmentDeploymentConflict";
                case FailedQueueItemDtoErrorCode.ServerConflict:
                    return "ServerConflict";
                case FailedQueueItemDtoErrorCode.ActionAlreadyPerformed:
                    return "ActionAlreadyPerformed";
                case FailedQueueItemDtoErrorCode.UnavailableResources:
                    return "UnavailableResources";
                case FailedQueueItemDtoErrorCode.UserIsDeleted:
                    return "UserIsDeleted";
                case FailedQueueItemDtoErrorCode.UserIsLockedOut:
                    return "UserIsLockedOut";
                case FailedQueueItemDtoErrorCode.ChangePassword:
                    return "ChangePassword";
                case FailedQueueItemDtoErrorCode.PasswordExpired:
                    return "PasswordExpired";
                case FailedQueueItemDtoErrorCode.InvalidPassword:
                    return "InvalidPassword";
                case FailedQueueItemDtoErrorCode.CannotDeleteStaticRole:
                    return "CannotDeleteStaticRole";
                case FailedQueueItemDtoErrorCode.UserNotEditable:
                    return "UserNotEditable";
                case FailedQueueItemDtoErrorCode.DomainUnreachable:
                    return "DomainUnreachable";
                case FailedQueueItemDtoErrorCode.PasswordResetFailed:
                    return "PasswordResetFailed";
                case FailedQueueItemDtoErrorCode.ConfirmEmailFailed:
                    return "ConfirmEmailFailed";
                case FailedQueueItemDtoErrorCode.CannotUsePreviousPassword:
                    return "CannotUsePreviousPassword";
                case FailedQueueItemDtoErrorCode.RoleIsNotEditable:
                    return "RoleIsNotEditable";
                case FailedQueueItemDtoErrorCode.UserNotFoundInDomain:
                    return "UserNotFoundInDomain";
                case FailedQueueItemDtoErrorCode.CannotUpdateUsername:
                    return "CannotUpdateUsername";
                case FailedQueueItemDtoErrorCode.InvalidLoginMethod:
                    return "InvalidLoginMethod";
                case FailedQueueItemDtoErrorCode.InvalidUsernameOrPassword:
                    return "InvalidUsernameOrPassword";
                case FailedQueueItemDtoErrorCode.MultipleMatchingUsers:
                    return "MultipleMatchingUsers";
                case FailedQueueItemDtoErrorCode.CannotCallFromHost:
                    return "CannotCallFromHost";
                // Labels and literals match whole strings only; nothing matches by prefix or
                // abbreviation. A shortened text such as "CredentialAssetEmptyPassword" therefore
                // parses to null rather than to this member or its ForNewRobot sibling.
                case FailedQueueItemDtoErrorCode.CredentialAssetEmptyPasswordForNewUser:
                    return "CredentialAssetEmptyPasswordForNewUser";
                case FailedQueueItemDtoErrorCode.CredentialAssetEmptyPasswordForNewRobot:
                    return "CredentialAssetEmptyPasswordForNewRobot";
                case FailedQueueItemDtoErrorCode.AssetTypeNonUpdatable:
                    return "AssetTypeNonUpdatable";
                case FailedQueueItemDtoErrorCode.AssetNotAvailableForRobot:
                    return "AssetNotAvailableForRobot";
                case FailedQueueItemDtoErrorCode.InvalidCron:
                    return "InvalidCron";
                case FailedQueueItemDtoErrorCode.ScheduleWillNeverRun:
                    return "ScheduleWillNeverRun";
                case FailedQueueItemDtoErrorCode.ScheduleMisfired:
                    return "ScheduleMisfired";
                case FailedQueueItemDtoErrorCode.ScheduleInvalidTimeZone:
                    return "ScheduleInvalidTimeZone";
                case FailedQueueItemDtoErrorCode.DownloadUnavailable:
                    return "DownloadUnavailable";
                case FailedQueueItemDtoErrorCode.CannotConnectToPackagesRepository:
                    return "CannotConnectToPackagesRepository";
                case FailedQueueItemDtoErrorCode.NotSupportedByExternalFeeds:
                    return "NotSupportedByExternalFeeds";
                case FailedQueueItemDtoErrorCode.ErrorDownloading:
                    return "ErrorDownloading";
                case FailedQueueItemDtoErrorCode.InvalidPackageDetails:
                    return "InvalidPackageDetails";
                case FailedQueueItemDtoErrorCode.TenantFeedInUse:
                    return "TenantFeedInUse";
                case FailedQueueItemDtoErrorCode.InvalidProcessKey:
                    return "InvalidProcessKey";
                case FailedQueueItemDtoErrorCode.JobTypeCannotBeStopped:
                    return "JobTypeCannotBeStopped";
                case FailedQueueItemDtoErrorCode.JobCannotBeCancelled:
                    return "JobCannotBeCancelled";
                case FailedQueueItemDtoErrorCode.JobCannotBeTerminated:
                    return "JobCannotBeTerminated";
                case FailedQueueItemDtoErrorCode.VersionNotFound:
                    return "VersionNotFound";
                case FailedQueueItemDtoErrorCode.ProcessNotFound:
                    return "ProcessNotFound";
                case FailedQueueItemDtoErrorCode.HasAttachedProcesses:
                    return "HasAttachedProcesses";
                case FailedQueueItemDtoErrorCode.InvalidExtension:
                    return "InvalidExtension";
                case FailedQueueItemDtoErrorCode.InvalidPackageCount:
                    return "InvalidPackageCount";
                case FailedQueueItemDtoErrorCode.PreviousVersionNotFound:
                    return "PreviousVersionNotFound";
                case FailedQueueItemDtoErrorCode.HasRunningJobs:
                    return "HasRunningJobs";
                case FailedQueueItemDtoErrorCode.TenantNotFound:
                    return "TenantNotFound";
                case FailedQueueItemDtoErrorCode.PendingJobsAlreadyExist:
                    return "PendingJobsAlreadyExist";
                case FailedQueueItemDtoErrorCode.InvalidStartJobRobotIds:
                    return "InvalidStartJobRobotIds";
                case FailedQueueItemDtoErrorCode.UnregisteredCannotStartJobs:
                    return "UnregisteredCannotStartJobs";
                case FailedQueueItemDtoErrorCode.LicenseExpiredCannotStartJobs:
                    return "LicenseExpiredCannotStartJobs";
                case FailedQueueItemDtoErrorCode.InvalidReleaseKey:
                    return "InvalidReleaseKey";
                case FailedQueueItemDtoErrorCode.InvalidPackageVersion:
                    return "InvalidPackageVersion";
                case FailedQueueItemDtoErrorCode.TenantIsDisabled:
                    return "TenantIsDisabled";
                case FailedQueueItemDtoErrorCode.PackageNotFound:
                    return "PackageNotFound";
                case FailedQueueItemDtoErrorCode.NoRobotsAvailable:
                    return "NoRobotsAvailable";
                case FailedQueueItemDtoErrorCode.PathTooLong:
                    return "PathTooLong";
                case FailedQueueItemDtoErrorCode.JobExecutionFaulted:
                    return "JobExecutionFaulted";
                case FailedQueueItemDtoErrorCode.ErrorPackagePublish:
                    return "ErrorPackagePublish";
                // "CyberArkEditPasswordNotAllowed" has a capital A inside the word. Like every
                // literal here, it must stay identical to its counterpart in the parse switch.
                // Changing the case on one side only makes this code unreadable on the way back.
                case FailedQueueItemDtoErrorCode.CyberArkEditPasswordNotAllowed:
                    return "CyberArkEditPasswordNotAllowed";
                case FailedQueueItemDtoErrorCode.LogMessageNotFound:
                    return "LogMessageNotFound";
                case FailedQueueItemDtoErrorCode.LogRobotNameNotFound:
                    return "LogRobotNameNotFound";
                case FailedQueueItemDtoErrorCode.EncryptionKeyNotFound:
                    return "EncryptionKeyNotFound";
                case FailedQueueItemDtoErrorCode.EncryptionKeyIncorrectFormat:
                    return "EncryptionKeyIncorrectFormat";
                case FailedQueueItemDtoErrorCode.AzureKeyVaultRetrieveIssue:
                    return "AzureKeyVaultRetrieveIssue";
                case FailedQueueItemDtoErrorCode.AzureKeyVaultStoreIssue:
                    return "AzureKeyVaultStoreIssue";
                case FailedQueueItemDtoErrorCode.TransactionReferenceRequired:
                    return "TransactionReferenceRequired";
                case FailedQueueItemDtoErrorCode.InvalidTransactionProgressStatus:
                    return "InvalidTransactionProgressStatus";
                case FailedQueueItemDtoErrorCode.TransactionNotStarted:
                    return "TransactionNotStarted";
                case FailedQueueItemDtoErrorCode.ReviewerNotAvailable:
                    return "ReviewerNotAvailable";
                case FailedQueueItemDtoErrorCode.QueueDefinitionParametersCannotChange:
                    return "QueueDefinitionParametersCannotChange";
                case FailedQueueItemDtoErrorCode.QueueProcessingApplicationException:
                    return "QueueProcessingApplicationException";
                case FailedQueueItemDtoErrorCode.LicenseNotFound:
                    return "LicenseNotFound";
                // Worked round trip: LicenseExpired goes through this case and becomes
                // "LicenseExpired". Passing that string to ParseFailedQueueItemDtoErrorCode
                // reaches its "LicenseExpired" label, which returns LicenseExpired again.
                // LicenseExpiredCannotStartJobs is a separate member with its own case and its own
                // literal.
                case FailedQueueItemDtoErrorCode.LicenseExpired:
                    return "LicenseExpired";
                case FailedQueueItemDtoErrorCode.LicenseAlreadyInUse:
                    return "LicenseAlreadyInUse";
                case FailedQueueItemDtoErrorCode.InvalidLicenseFormat:
                    return "InvalidLicenseFormat";
                case FailedQueueItemDtoErrorCode.LicenseLimitExceeded:
                    return "LicenseLimitExceeded";
                case FailedQueueItemDtoErrorCode.UnattendedLicenseLimitExceeded:
                    return "UnattendedLicenseLimitExceeded";
                case FailedQueueItemDtoErrorCode.NonProductionLicenseLimitExceeded:
                    return "NonProductionLicenseLimitExceeded";
                case FailedQueueItemDtoErrorCode.AttendedLicenseLimitExceeded:
                    return "AttendedLicenseLimitExceeded";
                case FailedQueueItemDtoErrorCode.DevelopmentLicenseLimitExceeded:
                    return "DevelopmentLicenseLimitExceeded";
                case FailedQueueItemDtoErrorCode.RobotFailedToAcquireLicense:
                    return "RobotFailedToAcquireLicense";
                case FailedQueueItemDtoErrorCode.NonProductionSlotsLimitExceeded:
                    return "NonProductionSlotsLimitExceeded";
                case FailedQueueItemDtoErrorCode.UnattendedSlotsLimitExceeded:
                    return "UnattendedSlotsLimitExceeded";
                case FailedQueueItemDtoErrorCode.LicenseUnregistered:
                    return "LicenseUnregistered";
                case FailedQueueItemDtoErrorCode.LicenseNotAvailable:
                    return "LicenseNotAvailable";
                case FailedQueueItemDtoErrorCode.NotEnoughAvailableSlots:
                    return "NotEnoughAvailableSlots";
                case FailedQueueItemDtoErrorCode.NotEnoughRuntimeLicenses:
                    return "NotEnoughRuntimeLicenses";
                case FailedQueueItemDtoErrorCode.SlotsExceedLicenseLimit:
                    return "SlotsExceedLicenseLimit";
                case FailedQueueItemDtoErrorCode.NotEnoughAvailableLicenses:
                    return "NotEnoughAvailableLicenses";
                case FailedQueueItemDtoErrorCode.HostLicenseLimitExceeded:
                    return "HostLicenseLimitExceeded";
                case FailedQueueItemDtoErrorCode.NoHostLicense:
                    return "NoHostLicense";
                case FailedQueueItemDtoErrorCode.LicenseNewInvalidArguments:
                    return "LicenseNewInvalidArguments";
                case FailedQueueItemDtoErrorCode.LicenseMachineDisabled:
                    return "LicenseMachineDisabled";
                case FailedQueueItemDtoErrorCode.CannotDisableBusyMachine:
                    return "CannotDisableBusyMachine";
                case FailedQueueItemDtoErrorCode.ArgumentMetadataExtract:
                    return "ArgumentMetadataExtract";
                case FailedQueueItemDtoErrorCode.ArgumentMetadataValidation:
                    return "ArgumentMetadataValidation";
                case FailedQueueItemDtoErrorCode.ArgumentDefinitionExtract:
                    return "ArgumentDefinitionExtract";
                case FailedQueueItemDtoErrorCode.ArgumentValueExtract:
                    return "ArgumentValueExtract";
                case FailedQueueItemDtoErrorCode.ArgumentValidation:
                    return "ArgumentValidation";
                case FailedQueueItemDtoErrorCode.UnknownWebhookEventType:
                    return "UnknownWebhookEventType";
                case FailedQueueItemDtoErrorCode.WebhookQuotaReached:
                    return "WebhookQuotaReached";
                case FailedQueueItemDtoErrorCode.ExecutionMediaStorageUnavailable:
                    return "ExecutionMediaStorageUnavailable";
                case FailedQueueItemDtoErrorCode.ExecutionMediaNotAvailableForJob:
                    return "ExecutionMediaNotAvailableForJob";
                case FailedQueueItemDtoErrorCode.ExecutionMediaContentNotAvailable:
                    return "ExecutionMediaContentNotAvailable";
                // Last case in the table. A member added to FailedQueueItemDtoErrorCode needs a
                // case here and a matching label near the end of ParseFailedQueueItemDtoErrorCode.
                // Without the first, the member serializes to null. Without the second, its text
                // parses to null. Neither omission causes a compile error.
                case FailedQueueItemDtoErrorCode.ContentLengthTooLarge:
                    return "ContentLengthTooLarge";
            }
            // Reached only when the switch matched nothing, since every case returns. That
            // includes integers cast to the enum that no listed member carries, and any member
            // left out of the cases above. Returning null keeps the method free of exceptions but
            // moves the check to callers. Code that dereferences the result, for example by
            // reading .Length, would throw NullReferenceException there instead.
            return null;
        }

        /// <summary>
        /// Reverse of ToSerializedValue, written as an extension on string so it reads as
        /// text.ParseFailedQueueItemDtoErrorCode(). The nullable return type is how failure is
        /// signalled: unrecognised text yields null rather than an exception. No try/catch is
        /// needed, but the caller must check HasValue before using the result. Extension methods
        /// are static calls, so calling this on a null string reference is allowed and reaches the
        /// switch without throwing.
        /// </summary>
        internal static FailedQueueItemDtoErrorCode? ParseFailedQueueItemDtoErrorCode(this string value)
        {
            // A C# switch on a string uses ordinal, case-sensitive equality, so only the exact
            // spelling matches. No trimming or case folding happens first. "ItemNotFound" parses,
            // while "itemnotfound", " ItemNotFound" and "ItemNotFound " all return null. A null
            // input matches no label and goes straight to the final return null.
            switch( value )
            {
                // Parsing "Unknown" returns the Unknown member, a real value with HasValue true.
                // It is not the same as the null returned for unmatched text. A caller that wants
                // unrecognised text treated as Unknown has to map the null itself, for example
                // text.ParseFailedQueueItemDtoErrorCode() ?? FailedQueueItemDtoErrorCode.Unknown.
                case "Unknown":
                    // The enum member converts implicitly to FailedQueueItemDtoErrorCode?, so
                    // every case return produces a nullable with HasValue true. Only the final
                    // return null produces one with HasValue false.
                    return FailedQueueItemDtoErrorCode.Unknown;
                case "MultipleErrors":
                    return FailedQueueItemDtoErrorCode.MultipleErrors;
                case "InvalidRequest":
                    return FailedQueueItemDtoErrorCode.InvalidRequest;
                case "NameAlreadyUsed":
                    return FailedQueueItemDtoErrorCode.NameAlreadyUsed;
                case "ItemNotFound":
                    return FailedQueueItemDtoErrorCode.ItemNotFound;
                case "StringProtectFailed":
                    return FailedQueueItemDtoErrorCode.StringProtectFailed;
                case "ItemAlreadyExists":
                    return FailedQueueItemDtoErrorCode.ItemAlreadyExists;
                case "ErrorDeleting":
                    return FailedQueueItemDtoErrorCode.ErrorDeleting;
                case "ErrorInserting":
                    return FailedQueueItemDtoErrorCode.ErrorInserting;
                case "ErrorUpdating":
                    return FailedQueueItemDtoErrorCode.ErrorUpdating;
                case "ErrorSendingEmail":
                    return FailedQueueItemDtoErrorCode.ErrorSendingEmail;
                case "InvalidArgument":
                    return FailedQueueItemDtoErrorCode.InvalidArgument;
                case "SqlAcquireLockFailure":
                    return FailedQueueItemDtoErrorCode.SqlAcquireLockFailure;
                case "LibrariesFeedInUse":
                    return FailedQueueItemDtoErrorCode.LibrariesFeedInUse;
                case "HasDependentItems":
                    return FailedQueueItemDtoErrorCode.HasDependentItems;
                case "ItemIsInUse":
                    return FailedQueueItemDtoErrorCode.ItemIsInUse;
                case "ParameterMissing":
                    return FailedQueueItemDtoErrorCode.ParameterMissing;
                case "ParameterInvalid":
                    return FailedQueueItemDtoErrorCode.ParameterInvalid;
                // Labels in a string switch must be distinct constants, so the compiler rejects a
                // second "DuplicateReference" label. Nothing stops two different labels from
                // returning the same member, however. When editing, each label's return line has
                // to be checked against the label itself.
                case "DuplicateReference":
                    return FailedQueueItemDtoErrorCode.DuplicateReference;
                case "ForbiddenOperation":
                    return FailedQueueItemDtoErrorCode.ForbiddenOperation;
                case "InvalidUser":
                    return FailedQueueItemDtoErrorCode.InvalidUser;
                case "FeatureDisabled":
                    return FailedQueueItemDtoErrorCode.FeatureDisabled;
                case "OptimisticConcurrency":
                    return FailedQueueItemDtoErrorCode.OptimisticConcurrency;
                case "EncryptionException":
                    return FailedQueueItemDtoErrorCode.EncryptionException;
                case "CannotCreateOrMigrateTenantDb":
                    return FailedQueueItemDtoErrorCode.CannotCreateOrMigrateTenantDb;
                case "TenantIsRequired":
                    return FailedQueueItemDtoErrorCode.TenantIsRequired;
                case "InvalidAuditRelationship":
                    return FailedQueueItemDtoErrorCode.InvalidAuditRelationship;
                case "InvalidOrganizationUnit":
                    return FailedQueueItemDtoErrorCode.InvalidOrganizationUnit;
                case "RequiredOrganizationUnit":
                    return FailedQueueItemDtoErrorCode.RequiredOrganizationUnit;
                case "OrganizationUnitNotEditable":
                    return FailedQueueItemDtoErrorCode.OrganizationUnitNotEditable;
                case "MachineAlreadyPairedWithDifferentLicenseKey":
                    return FailedQueueItemDtoErrorCode.MachineAlreadyPairedWithDifferentLicenseKey;
                case "NoAvailableLicenses":
                    return FailedQueueItemDtoErrorCode.NoAvailableLicenses;
                case "HasAttachedRobots":
                    return FailedQueueItemDtoErrorCode.HasAttachedRobots;
                case "InvalidMachineKey":
                    return FailedQueueItemDtoErrorCode.InvalidMachineKey;
                case "MachineNameRequired":
                    return FailedQueueItemDtoErrorCode.MachineNameRequired;
                case "UserNameRequired":
                    return FailedQueueItemDtoErrorCode.UserNameRequired;
                case "CannotDeleteBusyRobot":
                    return FailedQueueItemDtoErrorCode.CannotDeleteBusyRobot;
                case "MachineNameCannotChange":
                    return FailedQueueItemDtoErrorCode.MachineNameCannotChange;
                case "MachineLicenseCannotChange":
                    return FailedQueueItemDtoErrorCode.MachineLicenseCannotChange;
                case "CannotUpdateBusyRobot":
                    return FailedQueueItemDtoErrorCode.CannotUpdateBusyRobot;
                case "MachineTypeCannotChange":
                    return FailedQueueItemDtoErrorCode.MachineTypeCannotChange;
                case "UserNameInvalid":
                    return FailedQueueItemDtoErrorCode.UserNameInvalid;
                case "SessionAlreadyActive":
                    return FailedQueueItemDtoErrorCode.SessionAlreadyActive;
                case "CannotAssignMachineToFloatingRobot":
                    return FailedQueueItemDtoErrorCode.CannotAssignMachineToFloatingRobot;
                case "CannotUpdateRobotHostingType":
                    return FailedQueueItemDtoErrorCode.CannotUpdateRobotHostingType;
                case "CannotAssignMachineTemplateToStandardRobot":
                    return FailedQueueItemDtoErrorCode.CannotAssignMachineTemplateToStandardRobot;
                case "CannotUpdateActiveSession":
                    return FailedQueueItemDtoErrorCode.CannotUpdateActiveSession;
                case "MachineTemplateUniqueLicenseKey":
                    return FailedQueueItemDtoErrorCode.MachineTemplateUniqueLicenseKey;
                case "InvalidMachineId":
                    return FailedQueueItemDtoErrorCode.InvalidMachineId;
                case "InvalidNonProductionMachineSlots":
                    return FailedQueueItemDtoErrorCode.InvalidNonProductionMachineSlots;
                case "InvalidUnattendedMachineSlots":
                    return FailedQueueItemDtoErrorCode.InvalidUnattendedMachineSlots;
                case "DisconnectedRobot":
                    return FailedQueueItemDtoErrorCode.DisconnectedRobot;
                // The label keeps the capital R of "UnResponsiveRobot" to match the literal the
                // serializer writes. Text spelled "UnresponsiveRobot" misses this case and falls
                // through to null.
                case "UnResponsiveRobot":
                    return FailedQueueItemDtoErrorCode.UnResponsiveRobot;
                case "UnsupportedFloatingSessionRobotType":
                    return FailedQueueItemDtoErrorCode.UnsupportedFloatingSessionRobotType;
                case "EnvironmentDeploymentConflict":
                    return FailedQueueItemDtoErrorCode.EnvironmentDeploymentConflict;
                case "ServerConflict":
                    return FailedQueueItemDtoErrorCode.ServerConflict;
                case "ActionAlreadyPerformed":
                    return FailedQueueItemDtoErrorCode.ActionAlreadyPerformed;
                case "UnavailableResources":
                    return FailedQueueItemDtoErrorCode.UnavailableResources;
                case "UserIsDeleted":
                    return FailedQueueItemDtoErrorCode.UserIsDeleted;
                case "UserIsLockedOut":
                    return FailedQueueItemDtoErrorCode.UserIsLockedOut;
                case "ChangePassword":
                    return FailedQueueItemDtoErrorCode.ChangePassword;
                case "PasswordExpired":
                    return FailedQueueItemDtoErrorCode.PasswordExpired;
                case "InvalidPassword":
                    return FailedQueueItemDtoErrorCode.InvalidPassword;
                case "CannotDeleteStaticRole":
                    return FailedQueueItemDtoErrorCode.CannotDeleteStaticRole;
                case "UserNotEditable":
                    return FailedQueueItemDtoErrorCode.UserNotEditable;
                case "DomainUnreachable":
                    return FailedQueueItemDtoErrorCode.DomainUnreachable;
                case "PasswordResetFailed":
                    return FailedQueueItemDtoErrorCode.PasswordResetFailed;
                case "ConfirmEmailFailed":
                    return FailedQueueItemDtoErrorCode.ConfirmEmailFailed;
                case "CannotUsePreviousPassword":
                    return FailedQueueItemDtoErrorCode.CannotUsePreviousPassword;
                case "RoleIsNotEditable":
                    return FailedQueueItemDtoErrorCode.RoleIsNotEditable;
                case "UserNotFoundInDomain":
                    return FailedQueueItemDtoErrorCode.UserNotFoundInDomain;
                case "CannotUpdateUsername":
                    return FailedQueueItemDtoErrorCode.CannotUpdateUsername;
                case "InvalidLoginMethod":
                    return FailedQueueItemDtoErrorCode.InvalidLoginMethod;
                case "InvalidUsernameOrPassword":
                    return FailedQueueItemDtoErrorCode.InvalidUsernameOrPassword;
                case "MultipleMatchingUsers":
                    return FailedQueueItemDtoErrorCode.MultipleMatchingUsers;
                case "CannotCallFromHost":
                    return FailedQueueItemDtoErrorCode.CannotCallFromHost;
                case "CredentialAssetEmptyPasswordForNewUser":
                    return FailedQueueItemDtoErrorCode.CredentialAssetEmptyPasswordForNewUser;
                case "CredentialAssetEmptyPasswordForNewRobot":
                    return FailedQueueItemDtoErrorCode.CredentialAssetEmptyPasswordForNewRobot;
                case "AssetTypeNonUpdatable":
                    return FailedQueueItemDtoErrorCode.AssetTypeNonUpdatable;
                case "AssetNotAvailableForRobot":
                    return FailedQueueItemDtoErrorCode.AssetNotAvailableForRobot;
                case "InvalidCron":
                    return FailedQueueItemDtoErrorCode.InvalidCron;
                case "ScheduleWillNeverRun":
                    return FailedQueueItemDtoErrorCode.ScheduleWillNeverRun;
                case "ScheduleMisfired":
                    return FailedQueueItemDtoErrorCode.ScheduleMisfired;
                case "ScheduleInvalidTimeZone":
                    return FailedQueueItemDtoErrorCode.ScheduleInvalidTimeZone;
                case "DownloadUnavailable":
                    return FailedQueueItemDtoErrorCode.DownloadUnavailable;
                case "CannotConnectToPackagesRepository":
                    return FailedQueueItemDtoErrorCode.CannotConnectToPackagesRepository;
                case "NotSupportedByExternalFeeds":
                    return FailedQueueItemDtoErrorCode.NotSupportedByExternalFeeds;
                case "ErrorDownloading":
                    return FailedQueueItemDtoErrorCode.ErrorDownloading;
                case "InvalidPackageDetails":
                    return FailedQueueItemDtoErrorCode.InvalidPackageDetails;
                case "TenantFeedInUse":
                    return FailedQueueItemDtoErrorCode.TenantFeedInUse;
                case "InvalidProcessKey":
                    return FailedQueueItemDtoErrorCode.InvalidProcessKey;
                case "JobTypeCannotBeStopped":
                    return FailedQueueItemDtoErrorCode.JobTypeCannotBeStopped;
                case "JobCannotBeCancelled":
                    return FailedQueueItemDtoErrorCode.JobCannotBeCancelled;
                case "JobCannotBeTerminated":
                    return FailedQueueItemDtoErrorCode.JobCannotBeTerminated;
                case "VersionNotFound":
                    return FailedQueueItemDtoErrorCode.VersionNotFound;
                case "ProcessNotFound":
                    return FailedQueueItemDtoErrorCode.ProcessNotFound;
                case "HasAttachedProcesses":
                    return FailedQueueItemDtoErrorCode.HasAttachedProcesses;
                case "InvalidExtension":
                    return FailedQueueItemDtoErrorCode.InvalidExtension;
                case "InvalidPackageCount":
                    return FailedQueueItemDtoErrorCode.InvalidPackageCount;
                case "PreviousVersionNotFound":
                    return FailedQueueItemDtoErrorCode.PreviousVersionNotFound;
                case "HasRunningJobs":
                    return FailedQueueItemDtoErrorCode.HasRunningJobs;
                case "TenantNotFound":
                    return FailedQueueItemDtoErrorCode.TenantNotFound;
                case "PendingJobsAlreadyExist":
                    return FailedQueueItemDtoErrorCode.PendingJobsAlreadyExist;
                case "InvalidStartJobRobotIds":
                    return FailedQueueItemDtoErrorCode.InvalidStartJobRobotIds;
                case "UnregisteredCannotStartJobs":
                    return FailedQueueItemDtoErrorCode.UnregisteredCannotStartJobs;
                case "LicenseExpiredCannotStartJobs":
                    return FailedQueueItemDtoErrorCode.LicenseExpiredCannotStartJobs;
                case "InvalidReleaseKey":
                    return FailedQueueItemDtoErrorCode.InvalidReleaseKey;
                case "InvalidPackageVersion":
                    return FailedQueueItemDtoErrorCode.InvalidPackageVersion;
                case "TenantIsDisabled":
                    return FailedQueueItemDtoErrorCode.TenantIsDisabled;
                case "PackageNotFound":
                    return FailedQueueItemDtoErrorCode.PackageNotFound;
                case "NoRobotsAvailable":
                    return FailedQueueItemDtoErrorCode.NoRobotsAvailable;
                case "PathTooLong":
                    return FailedQueueItemDtoErrorCode.PathTooLong;
                case "JobExecutionFaulted":
                    return FailedQueueItemDtoErrorCode.JobExecutionFaulted;
                case "ErrorPackagePublish":
                    return FailedQueueItemDtoErrorCode.ErrorPackagePublish;
                // "CyberArkEditPasswordNotAllowed" must arrive with this exact capitalisation;
                // "CyberarkEditPasswordNotAllowed" finds no case. A casing change has to be made
                // to this label and to the matching literal in ToSerializedValue together.
                case "CyberArkEditPasswordNotAllowed":
                    return FailedQueueItemDtoErrorCode.CyberArkEditPasswordNotAllowed;
                case "LogMessageNotFound":
                    return FailedQueueItemDtoErrorCode.LogMessageNotFound;
                case "LogRobotNameNotFound":
                    return FailedQueueItemDtoErrorCode.LogRobotNameNotFound;
                case "EncryptionKeyNotFound":
                    return FailedQueueItemDtoErrorCode.EncryptionKeyNotFound;
                case "EncryptionKeyIncorrectFormat":
                    return FailedQueueItemDtoErrorCode.EncryptionKeyIncorrectFormat;
                case "AzureKeyVaultRetrieveIssue":
                    return FailedQueueItemDtoErrorCode.AzureKeyVaultRetrieveIssue;
                case "AzureKeyVaultStoreIssue":
                    return FailedQueueItemDtoErrorCode.AzureKeyVaultStoreIssue;
                case "TransactionReferenceRequired":
                    return FailedQueueItemDtoErrorCode.TransactionReferenceRequired;
                case "InvalidTransactionProgressStatus":
                    return FailedQueueItemDtoErrorCode.InvalidTransactionProgressStatus;
                case "TransactionNotStarted":
                    return FailedQueueItemDtoErrorCode.TransactionNotStarted;
                case "ReviewerNotAvailable":
                    return FailedQueueItemDtoErrorCode.ReviewerNotAvailable;
                case "QueueDefinitionParametersCannotChange":
                    return FailedQueueItemDtoErrorCode.QueueDefinitionParametersCannotChange;
                case "QueueProcessingApplicationException":
                    return FailedQueueItemDtoErrorCode.QueueProcessingApplicationException;
                case "LicenseNotFound":
                    return FailedQueueItemDtoErrorCode.LicenseNotFound;
                // Only the whole string "LicenseExpired" reaches this case.
                // "LicenseExpiredCannotStartJobs" starts with the same characters but goes to its
                // own label further down. Labels are never tried as prefixes, and their order does
                // not decide which one wins.
                case "LicenseExpired":
                    return FailedQueueItemDtoErrorCode.LicenseExpired;
                case "LicenseAlreadyInUse":
                    return FailedQueueItemDtoErrorCode.LicenseAlreadyInUse;
                case "InvalidLicenseFormat":
                    return FailedQueueItemDtoErrorCode.InvalidLicenseFormat;
                case "LicenseLimitExceeded":
                    return FailedQueueItemDtoErrorCode.LicenseLimitExceeded;
                case "UnattendedLicenseLimitExceeded":
                    return FailedQueueItemDtoErrorCode.UnattendedLicenseLimitExceeded;
                case "NonProductionLicenseLimitExceeded":
                    return FailedQueueItemDtoErrorCode.NonProductionLicenseLimitExceeded;
                case "AttendedLicenseLimitExceeded":
                    return FailedQueueItemDtoErrorCode.AttendedLicenseLimitExceeded;
                case "DevelopmentLicenseLimitExceeded":
                    return FailedQueueItemDtoErrorCode.DevelopmentLicenseLimitExceeded;
                case "RobotFailedToAcquireLicense":
                    return FailedQueueItemDtoErrorCode.RobotFailedToAcquireLicense;
                case "NonProductionSlotsLimitExceeded":
                    return FailedQueueItemDtoErrorCode.NonProductionSlotsLimitExceeded;
                case "UnattendedSlotsLimitExceeded":
                    return FailedQueueItemDtoErrorCode.UnattendedSlotsLimitExceeded;
                case "LicenseUnregistered":
                    return FailedQueueItemDtoErrorCode.LicenseUnregistered;
                case "LicenseNotAvailable":
                    return FailedQueueItemDtoErrorCode.LicenseNotAvailable;
                case "NotEnoughAvailableSlots":
                    return FailedQueueItemDtoErrorCode.NotEnoughAvailableSlots;
                case "NotEnoughRuntimeLicenses":
                    return FailedQueueItemDtoErrorCode.NotEnoughRuntimeLicenses;
                case "SlotsExceedLicenseLimit":
                    return FailedQueueItemDtoErrorCode.SlotsExceedLicenseLimit;
                case "NotEnoughAvailableLicenses":
                    return FailedQueueItemDtoErrorCode.NotEnoughAvailableLicenses;
                case "HostLicenseLimitExceeded":
                    return FailedQueueItemDtoErrorCode.HostLicenseLimitExceeded;
                case "NoHostLicense":
                    return FailedQueueItemDtoErrorCode.NoHostLicense;
                case "LicenseNewInvalidArguments":
                    return FailedQueueItemDtoErrorCode.LicenseNewInvalidArguments;
                case "LicenseMachineDisabled":
                    return FailedQueueItemDtoErrorCode.LicenseMachineDisabled;
                case "CannotDisableBusyMachine":
                    return FailedQueueItemDtoErrorCode.CannotDisableBusyMachine;
                case "ArgumentMetadataExtract":
                    return FailedQueueItemDtoErrorCode.ArgumentMetadataExtract;
                case "ArgumentMetadataValidation":
                    return FailedQueueItemDtoErrorCode.ArgumentMetadataValidation;
                case "ArgumentDefinitionExtract":
                    return FailedQueueItemDtoErrorCode.ArgumentDefinitionExtract;
                case "ArgumentValueExtract":
                    return FailedQueueItemDtoErrorCode.ArgumentValueExtract;
                case "ArgumentValidation":
                    return FailedQueueItemDtoErrorCode.ArgumentValidation;
                case "UnknownWebhookEventType":
                    return FailedQueueItemDtoErrorCode.UnknownWebhookEventType;
                case "WebhookQuotaReached":
                    return FailedQueueItemDtoErrorCode.WebhookQuotaReached;
                case "ExecutionMediaStorageUnavailable":
                    return FailedQueueItemDtoErrorCode.ExecutionMediaStorageUnavailable;
                case "ExecutionMediaNotAvailableForJob":
                    return FailedQueueItemDtoErrorCode.ExecutionMediaNotAvailableForJob;
                case "ExecutionMediaContentNotAvailable":
                    return FailedQueueItemDtoErrorCode.ExecutionMediaContentNotAvailable;
                // Last label of the parse table, matching the last case of ToSerializedValue. With
                // both lists in the same order, a missing or misspelled entry can be found by
                // comparing them line for line. The order itself has no effect on which case
                // matches.
                case "ContentLengthTooLarge":
                    return FailedQueueItemDtoErrorCode.ContentLengthTooLarge;
            }
            // Fallback for any string with no matching label, null included. Example:
            // "ContentLengthTooLarge" returns the member above, but "ContentLengthTooLarge2" and
            // "contentlengthtoolarge" end up here. Null input and unrecognised text both produce
            // this same result. A caller that needs to tell them apart must check the input before
            // parsing.
            return null;
        }
    }
}
