using System.Globalization;
using System.Resources;

namespace UiPath.Orchestrator.Resources.Server
{
    /// <summary>
    /// The server's localized texts (Resource.resx beside this file; only the texts used here).
    /// </summary>
    public class Resource
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("UiPath.Orchestrator.Resources.Server.Resource", typeof(Resource).Assembly);

        /// <summary>
        /// The culture the texts are read in; null reads them in the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string CantCreateJob => ResourceManager.GetString("CantCreateJob", Culture);

        public static string CantDeleteJob => ResourceManager.GetString("CantDeleteJob", Culture);

        public static string SystemTriggerMisfired => ResourceManager.GetString("SystemTriggerMisfired", Culture);

        public static string StartProcessTriggerMisfired => ResourceManager.GetString("StartProcessTriggerMisfired", Culture);

        public static string Auth_PasswordsDontMatch => ResourceManager.GetString("Auth_PasswordsDontMatch", Culture);

        public static string AlertMessages_InsightsSisenseCustomTableCount_NearThreshold => ResourceManager.GetString("AlertMessages_InsightsSisenseCustomTableCount_NearThreshold", Culture);

        public static string AlertMessages_InsightsSisenseCustomTableCount_OverThreshold => ResourceManager.GetString("AlertMessages_InsightsSisenseCustomTableCount_OverThreshold", Culture);

        public static string AnalyticsQueryNone => ResourceManager.GetString("AnalyticsQueryNone", Culture);

        public static string AnalyticsQueryUnknown => ResourceManager.GetString("AnalyticsQueryUnknown", Culture);

        public static string AnalyticsQueryPriorityHigh => ResourceManager.GetString("AnalyticsQueryPriorityHigh", Culture);

        public static string AnalyticsQueryPriorityNormal => ResourceManager.GetString("AnalyticsQueryPriorityNormal", Culture);

        public static string AnalyticsQueryPriorityLow => ResourceManager.GetString("AnalyticsQueryPriorityLow", Culture);

        public static string AnalyticsQueryProcessingExceptionTypeApplicationException => ResourceManager.GetString("AnalyticsQueryProcessingExceptionTypeApplicationException", Culture);

        public static string AnalyticsQueryProcessingExceptionTypeBusinessException => ResourceManager.GetString("AnalyticsQueryProcessingExceptionTypeBusinessException", Culture);

        public static string AnalyticsQueryProcessingStatusNew => ResourceManager.GetString("AnalyticsQueryProcessingStatusNew", Culture);

        public static string AnalyticsQueryProcessingStatusInProgress => ResourceManager.GetString("AnalyticsQueryProcessingStatusInProgress", Culture);

        public static string AnalyticsQueryProcessingStatusFailed => ResourceManager.GetString("AnalyticsQueryProcessingStatusFailed", Culture);

        public static string AnalyticsQueryProcessingStatusSuccessful => ResourceManager.GetString("AnalyticsQueryProcessingStatusSuccessful", Culture);

        public static string AnalyticsQueryProcessingStatusAbandoned => ResourceManager.GetString("AnalyticsQueryProcessingStatusAbandoned", Culture);

        public static string AnalyticsQueryProcessingStatusRetried => ResourceManager.GetString("AnalyticsQueryProcessingStatusRetried", Culture);

        public static string AnalyticsQueryProcessingStatusDeleted => ResourceManager.GetString("AnalyticsQueryProcessingStatusDeleted", Culture);

        public static string AnalyticsQueryReviewStatusInReview => ResourceManager.GetString("AnalyticsQueryReviewStatusInReview", Culture);

        public static string AnalyticsQueryReviewStatusVerified => ResourceManager.GetString("AnalyticsQueryReviewStatusVerified", Culture);

        public static string AnalyticsQueryReviewStatusRetried => ResourceManager.GetString("AnalyticsQueryReviewStatusRetried", Culture);

        public static string AnalyticsQueryRobotLogLevelTrace => ResourceManager.GetString("AnalyticsQueryRobotLogLevelTrace", Culture);

        public static string AnalyticsQueryRobotLogLevelDebug => ResourceManager.GetString("AnalyticsQueryRobotLogLevelDebug", Culture);

        public static string AnalyticsQueryRobotLogLevelInfo => ResourceManager.GetString("AnalyticsQueryRobotLogLevelInfo", Culture);

        public static string AnalyticsQueryRobotLogLevelWarning => ResourceManager.GetString("AnalyticsQueryRobotLogLevelWarning", Culture);

        public static string AnalyticsQueryRobotLogLevelError => ResourceManager.GetString("AnalyticsQueryRobotLogLevelError", Culture);

        public static string AnalyticsQueryRobotLogLevelFatal => ResourceManager.GetString("AnalyticsQueryRobotLogLevelFatal", Culture);

        public static string AnalyticsQueryRobotTypeNonProduction => ResourceManager.GetString("AnalyticsQueryRobotTypeNonProduction", Culture);

        public static string AnalyticsQueryRobotTypeAttended => ResourceManager.GetString("AnalyticsQueryRobotTypeAttended", Culture);

        public static string AnalyticsQueryRobotTypeUnattended => ResourceManager.GetString("AnalyticsQueryRobotTypeUnattended", Culture);

        public static string AnalyticsQueryRobotTypeDevelopment => ResourceManager.GetString("AnalyticsQueryRobotTypeDevelopment", Culture);

        public static string AnalyticsQueryRobotTypeOther => ResourceManager.GetString("AnalyticsQueryRobotTypeOther", Culture);

        public static string Details => ResourceManager.GetString("Details", Culture);

        public static string ErrorCode => ResourceManager.GetString("ErrorCode", Culture);

        public static string Message => ResourceManager.GetString("Message", Culture);

        public static string TranslationErrorMessage => ResourceManager.GetString("TranslationErrorMessage", Culture);

        public static string TranslationNotFound => ResourceManager.GetString("TranslationNotFound", Culture);

        public static string PluginAlreadyRegistered => ResourceManager.GetString("PluginAlreadyRegistered", Culture);

        public static string Alerts_LicenseExpirationEmailTitle => ResourceManager.GetString("Alerts_LicenseExpirationEmailTitle", Culture);

        public static string Alerts_PeriodicErrorEmailTitle => ResourceManager.GetString("Alerts_PeriodicErrorEmailTitle", Culture);

        public static string Alerts_PeriodicErrorEmailNumberOfErrors => ResourceManager.GetString("Alerts_PeriodicErrorEmailNumberOfErrors", Culture);

        public static string Alerts_PeriodicErrorEmailMoreItemsAvailable => ResourceManager.GetString("Alerts_PeriodicErrorEmailMoreItemsAvailable", Culture);

        public static string ConfirmationEmailTitle => ResourceManager.GetString("ConfirmationEmailTitle", Culture);

        public static string ConfirmationEmailActionRequest => ResourceManager.GetString("ConfirmationEmailActionRequest", Culture);

        public static string ConfirmEmail => ResourceManager.GetString("ConfirmEmail", Culture);

        public static string ConfirmationEmailReason => ResourceManager.GetString("ConfirmationEmailReason", Culture);

        public static string ResetPasswordEmailTitle => ResourceManager.GetString("ResetPasswordEmailTitle", Culture);

        public static string ResetPasswordEmailActionRequest => ResourceManager.GetString("ResetPasswordEmailActionRequest", Culture);

        public static string ResetPassword => ResourceManager.GetString("ResetPassword", Culture);

        public static string ResetPasswordEmailReason => ResourceManager.GetString("ResetPasswordEmailReason", Culture);

        public static string LicenseExpirationEmailMessage => ResourceManager.GetString("LicenseExpirationEmailMessage", Culture);

        public static string LicenseExpirationEmailForTenantMessage => ResourceManager.GetString("LicenseExpirationEmailForTenantMessage", Culture);

        public static string SmtpSettingsTestEmailSubject => ResourceManager.GetString("SmtpSettingsTestEmailSubject", Culture);

        public static string SmtpSettingsTestEmailMessage => ResourceManager.GetString("SmtpSettingsTestEmailMessage", Culture);

        public static string EmailGreeting => ResourceManager.GetString("EmailGreeting", Culture);

        public static string EmailThanks => ResourceManager.GetString("EmailThanks", Culture);

        public static string EmailTeamSignature => ResourceManager.GetString("EmailTeamSignature", Culture);

        public static string EmailClosing => ResourceManager.GetString("EmailClosing", Culture);

        public static string ContactUs => ResourceManager.GetString("ContactUs", Culture);

        public static string EmailDateFormat => ResourceManager.GetString("EmailDateFormat", Culture);

        public static string EmailDateTimeFormat => ResourceManager.GetString("EmailDateTimeFormat", Culture);
        public static string QueueItemId => ResourceManager.GetString("QueueItemId", Culture);

        public static string QueueItemKey => ResourceManager.GetString("QueueItemKey", Culture);

        public static string Reference => ResourceManager.GetString("Reference", Culture);

        public static string Status => ResourceManager.GetString("Status", Culture);

        public static string Priority => ResourceManager.GetString("Priority", Culture);

        public static string Deadline => ResourceManager.GetString("Deadline", Culture);

        public static string Postpone => ResourceManager.GetString("Postpone", Culture);

        public static string History => ResourceManager.GetString("History", Culture);

        public static string Comments => ResourceManager.GetString("Comments", Culture);

        public static string Revision => ResourceManager.GetString("Revision", Culture);

        public static string ReviewerName => ResourceManager.GetString("ReviewerName", Culture);

        public static string Robot => ResourceManager.GetString("Robot", Culture);

        public static string Started => ResourceManager.GetString("Started", Culture);

        public static string Ended => ResourceManager.GetString("Ended", Culture);

        public static string Exception => ResourceManager.GetString("Exception", Culture);

        public static string ProcessingExceptionReason => ResourceManager.GetString("ProcessingExceptionReason", Culture);

        public static string TransactionExecutionTime => ResourceManager.GetString("TransactionExecutionTime", Culture);

        public static string RetryNumber => ResourceManager.GetString("RetryNumber", Culture);

        public static string SpecificData => ResourceManager.GetString("SpecificData", Culture);

        public static string OutputData => ResourceManager.GetString("OutputData", Culture);

        public static string Created => ResourceManager.GetString("Created", Culture);

        public static string JobId => ResourceManager.GetString("JobId", Culture);

        public static string JobKey => ResourceManager.GetString("JobKey", Culture);

        public static string State => ResourceManager.GetString("State", Culture);

        public static string InvalidRequest => ResourceManager.GetString("InvalidRequest", Culture);


        public static string ArgumentMetadataInvalidJson => ResourceManager.GetString("ArgumentMetadataInvalidJson", Culture);

        public static string ArgumentValidationTypeError => ResourceManager.GetString("ArgumentValidationTypeError", Culture);

        public static string ArgumentValidationValueError => ResourceManager.GetString("ArgumentValidationValueError", Culture);


        public static string Auth_NotAuthorized => ResourceManager.GetString("Auth_NotAuthorized", Culture);

        public static string GenericErrorMessage => ResourceManager.GetString("GenericErrorMessage", Culture);

        public static string InvalidArgument => ResourceManager.GetString("InvalidArgument", Culture);

        public static string EntityDoesNotExist => ResourceManager.GetString("EntityDoesNotExist", Culture);

        public static string CannotUpdateMessageTemplateName => ResourceManager.GetString("CannotUpdateMessageTemplateName", Culture);

        public static string UserNotFound => ResourceManager.GetString("UserNotFound", Culture);

        public static string KibanaIntegration_FeatureDisabled => ResourceManager.GetString("KibanaIntegration_FeatureDisabled", Culture);

        public static string PackageNotFound => ResourceManager.GetString("PackageNotFound", Culture);

        public static string NotAllowedToDownloadPackage => ResourceManager.GetString("NotAllowedToDownloadPackage", Culture);

        public static string FeedNotAccessibleToUser => ResourceManager.GetString("FeedNotAccessibleToUser", Culture);
    

        public static string Audit_Assets => ResourceManager.GetString("Audit_Assets", Culture);

        public static string Audit_Comments => ResourceManager.GetString("Audit_Comments", Culture);

        public static string Audit_CredentialStores => ResourceManager.GetString("Audit_CredentialStores", Culture);

        public static string Audit_DefaultCredentialStores => ResourceManager.GetString("Audit_DefaultCredentialStores", Culture);

        public static string Audit_DataRetentionPolicies => ResourceManager.GetString("Audit_DataRetentionPolicies", Culture);

        public static string Audit_Environments => ResourceManager.GetString("Audit_Environments", Culture);

        public static string Audit_Jobs => ResourceManager.GetString("Audit_Jobs", Culture);

        public static string Audit_Packages => ResourceManager.GetString("Audit_Packages", Culture);

        public static string Audit_Libraries => ResourceManager.GetString("Audit_Libraries", Culture);

        public static string Audit_Processes => ResourceManager.GetString("Audit_Processes", Culture);

        public static string Audit_Queues => ResourceManager.GetString("Audit_Queues", Culture);

        public static string Audit_Robots => ResourceManager.GetString("Audit_Robots", Culture);

        public static string Audit_Machines => ResourceManager.GetString("Audit_Machines", Culture);

        public static string Audit_Roles => ResourceManager.GetString("Audit_Roles", Culture);

        public static string Audit_Schedules => ResourceManager.GetString("Audit_Schedules", Culture);

        public static string Audit_NonWorkingDays => ResourceManager.GetString("Audit_NonWorkingDays", Culture);

        public static string Audit_MessageTemplate => ResourceManager.GetString("Audit_MessageTemplate", Culture);

        public static string Audit_Settings => ResourceManager.GetString("Audit_Settings", Culture);

        public static string Audit_OrganizationUnit => ResourceManager.GetString("Audit_OrganizationUnit", Culture);

        public static string Audit_Users => ResourceManager.GetString("Audit_Users", Culture);

        public static string Audit_Users_Trimmed => ResourceManager.GetString("Audit_Users_Trimmed", Culture);

        public static string Audit_License => ResourceManager.GetString("Audit_License", Culture);

        public static string Audit_License_WithTenantName => ResourceManager.GetString("Audit_License_WithTenantName", Culture);

        public static string Audit_Tenant => ResourceManager.GetString("Audit_Tenant", Culture);

        public static string Audit_Webhooks => ResourceManager.GetString("Audit_Webhooks", Culture);

        public static string Audit_ExecutionMedia => ResourceManager.GetString("Audit_ExecutionMedia", Culture);

        public static string Audit_MonitoringAcknowledge => ResourceManager.GetString("Audit_MonitoringAcknowledge", Culture);

        public static string Audit_TaskCatalogs => ResourceManager.GetString("Audit_TaskCatalogs", Culture);

        public static string Audit_Folders => ResourceManager.GetString("Audit_Folders", Culture);

        public static string Audit_PersonalWorkspaces => ResourceManager.GetString("Audit_PersonalWorkspaces", Culture);

        public static string Audit_Buckets => ResourceManager.GetString("Audit_Buckets", Culture);

        public static string Audit_Secrets => ResourceManager.GetString("Audit_Secrets", Culture);

        public static string Audit_UserCreated => ResourceManager.GetString("Audit_UserCreated", Culture);

        public static string Audit_UserUpdated => ResourceManager.GetString("Audit_UserUpdated", Culture);

        public static string Audit_UserUpdatedFeature => ResourceManager.GetString("Audit_UserUpdatedFeature", Culture);

        public static string Audit_UserDeleted => ResourceManager.GetString("Audit_UserDeleted", Culture);

        public static string Audit_UserRemoved => ResourceManager.GetString("Audit_UserRemoved", Culture);

        public static string Audit_UserRemovedVersions => ResourceManager.GetString("Audit_UserRemovedVersions", Culture);

        public static string Audit_UserStarted => ResourceManager.GetString("Audit_UserStarted", Culture);

        public static string Audit_UserStopped => ResourceManager.GetString("Audit_UserStopped", Culture);

        public static string Audit_UserKilled => ResourceManager.GetString("Audit_UserKilled", Culture);

        public static string Audit_UserAssociated => ResourceManager.GetString("Audit_UserAssociated", Culture);

        public static string Audit_UserAssociatedRobot => ResourceManager.GetString("Audit_UserAssociatedRobot", Culture);

        public static string Audit_UserAssociatedUsers => ResourceManager.GetString("Audit_UserAssociatedUsers", Culture);

        public static string Audit_UserAssociatedUserRoles => ResourceManager.GetString("Audit_UserAssociatedUserRoles", Culture);

        public static string Audit_UserAssociatedOrganizationUnits => ResourceManager.GetString("Audit_UserAssociatedOrganizationUnits", Culture);

        public static string Audit_UserImportedUsers => ResourceManager.GetString("Audit_UserImportedUsers", Culture);

        public static string Audit_UserUploaded => ResourceManager.GetString("Audit_UserUploaded", Culture);

        public static string Audit_UserChangedPassword => ResourceManager.GetString("Audit_UserChangedPassword", Culture);

        public static string Audit_UserResetPassword => ResourceManager.GetString("Audit_UserResetPassword", Culture);

        public static string Audit_ProcessActivated => ResourceManager.GetString("Audit_ProcessActivated", Culture);

        public static string Audit_ProcessDeactivated => ResourceManager.GetString("Audit_ProcessDeactivated", Culture);

        public static string Audit_Set => ResourceManager.GetString("Audit_Set", Culture);

        public static string Audit_UserEnabled => ResourceManager.GetString("Audit_UserEnabled", Culture);

        public static string Audit_UserDisabled => ResourceManager.GetString("Audit_UserDisabled", Culture);

        public static string Audit_UserSetActive => ResourceManager.GetString("Audit_UserSetActive", Culture);

        public static string Audit_UserSetDeactivated => ResourceManager.GetString("Audit_UserSetDeactivated", Culture);

        public static string Audit_UserChangedStatus => ResourceManager.GetString("Audit_UserChangedStatus", Culture);

        public static string Audit_UserToggle => ResourceManager.GetString("Audit_UserToggle", Culture);

        public static string Audit_UserToggleRoleAssociated => ResourceManager.GetString("Audit_UserToggleRoleAssociated", Culture);

        public static string Audit_UserToggleRoleDissociate => ResourceManager.GetString("Audit_UserToggleRoleDissociate", Culture);

        public static string Audit_UserStartedDelete => ResourceManager.GetString("Audit_UserStartedDelete", Culture);

        public static string Audit_ExploreStart => ResourceManager.GetString("Audit_ExploreStart", Culture);

        public static string Audit_ExploreEnd => ResourceManager.GetString("Audit_ExploreEnd", Culture);

        public static string Audit_Convert => ResourceManager.GetString("Audit_Convert", Culture);

        public static string Audit_Start => ResourceManager.GetString("Audit_Start", Culture);

        public static string Audit_End => ResourceManager.GetString("Audit_End", Culture);

        public static string Audit_Download => ResourceManager.GetString("Audit_Download", Culture);

        public static string Audit_License_Allocate => ResourceManager.GetString("Audit_License_Allocate", Culture);

        public static string Audit_License_Remove => ResourceManager.GetString("Audit_License_Remove", Culture);

        public static string Audit_Machine_Licensing_Toggle => ResourceManager.GetString("Audit_Machine_Licensing_Toggle", Culture);

        public static string Audit_MachineEnabledLicensingForType => ResourceManager.GetString("Audit_MachineEnabledLicensingForType", Culture);

        public static string Audit_MachineDisabledLicensingForType => ResourceManager.GetString("Audit_MachineDisabledLicensingForType", Culture);

        public static string Audit_Task_Assign => ResourceManager.GetString("Audit_Task_Assign", Culture);

        public static string Audit_Task_Unassign => ResourceManager.GetString("Audit_Task_Unassign", Culture);

        public static string Audit_Task_Complete => ResourceManager.GetString("Audit_Task_Complete", Culture);

        public static string Audit_Task_Save => ResourceManager.GetString("Audit_Task_Save", Culture);

        public static string Audit_Tasks => ResourceManager.GetString("Audit_Tasks", Culture);

        public static string Audit_PersonalWorkspacesJob => ResourceManager.GetString("Audit_PersonalWorkspacesJob", Culture);

        public static string Audit_StopJobs => ResourceManager.GetString("Audit_StopJobs", Culture);

        public static string Audit_ResumeJob => ResourceManager.GetString("Audit_ResumeJob", Culture);

        public static string Audit_RegisteredTenant => ResourceManager.GetString("Audit_RegisteredTenant", Culture);

        public static string Audit_UserPasswordResetAttempt => ResourceManager.GetString("Audit_UserPasswordResetAttempt", Culture);

        public static string Audit_BulkUpload => ResourceManager.GetString("Audit_BulkUpload", Culture);

        public static string Audit_BulkDeleteMachines => ResourceManager.GetString("Audit_BulkDeleteMachines", Culture);

        public static string Audit_BulkDeleteRobots => ResourceManager.GetString("Audit_BulkDeleteRobots", Culture);

        public static string Audit_UpdateToLatestPackageVersionBulk => ResourceManager.GetString("Audit_UpdateToLatestPackageVersionBulk", Culture);

        public static string Audit_TenantBulk => ResourceManager.GetString("Audit_TenantBulk", Culture);

        public static string Audit_Folders_AssociateUsersToFolders => ResourceManager.GetString("Audit_Folders_AssociateUsersToFolders", Culture);

        public static string Audit_Folders_RemoveUserFromFolder => ResourceManager.GetString("Audit_Folders_RemoveUserFromFolder", Culture);

        public static string Audit_Folders_AssociateMachines => ResourceManager.GetString("Audit_Folders_AssociateMachines", Culture);

        public static string Audit_Folders_RemoveMachineAssociation => ResourceManager.GetString("Audit_Folders_RemoveMachineAssociation", Culture);

        public static string Audit_Folders_AssociateUsers => ResourceManager.GetString("Audit_Folders_AssociateUsers", Culture);

        public static string Audit_Folders_Move => ResourceManager.GetString("Audit_Folders_Move", Culture);

        public static string Audit_Folders_FirstLevel => ResourceManager.GetString("Audit_Folders_FirstLevel", Culture);

        public static string Audit_EnablePersonalWorkspaces => ResourceManager.GetString("Audit_EnablePersonalWorkspaces", Culture);

        public static string Audit_FolderDelete => ResourceManager.GetString("Audit_FolderDelete", Culture);

        public static string Audit_FolderDeleteCannotDisableTriggers => ResourceManager.GetString("Audit_FolderDeleteCannotDisableTriggers", Culture);

        public static string Audit_FolderDeleteCannotStopJobs => ResourceManager.GetString("Audit_FolderDeleteCannotStopJobs", Culture);

        public static string Audit_FolderDeleteStillRunningJobs => ResourceManager.GetString("Audit_FolderDeleteStillRunningJobs", Culture);

        public static string Audit_FolderDeleteCannotDeleteEntities => ResourceManager.GetString("Audit_FolderDeleteCannotDeleteEntities", Culture);

        public static string Audit_CannotCreateNewPersonalWorkspace => ResourceManager.GetString("Audit_CannotCreateNewPersonalWorkspace", Culture);

        public static string CannotUnassignPersonalWorkspaceMachineFromPersonalWorkspace => ResourceManager.GetString("CannotUnassignPersonalWorkspaceMachineFromPersonalWorkspace", Culture);

        public static string Audit_StartJobs_DynamicAllocation => ResourceManager.GetString("Audit_StartJobs_DynamicAllocation", Culture);

        public static string Audit_StartJobs_SpecificRobots => ResourceManager.GetString("Audit_StartJobs_SpecificRobots", Culture);

        public static string Audit_StartJobs_AllEnvironmentRobots => ResourceManager.GetString("Audit_StartJobs_AllEnvironmentRobots", Culture);

        public static string Audit_Maintenance => ResourceManager.GetString("Audit_Maintenance", Culture);

        public static string Audit_Maintenance_For_Tenant => ResourceManager.GetString("Audit_Maintenance_For_Tenant", Culture);

        public static string Audit_TenantMove_Started_Source => ResourceManager.GetString("Audit_TenantMove_Started_Source", Culture);

        public static string Audit_TenantMove_Started_Target => ResourceManager.GetString("Audit_TenantMove_Started_Target", Culture);

        public static string Audit_TenantMove_Succeeded => ResourceManager.GetString("Audit_TenantMove_Succeeded", Culture);

        public static string Audit_TenantMove_Failed => ResourceManager.GetString("Audit_TenantMove_Failed", Culture);

        public static string Audit_Bucket_CreateSAS => ResourceManager.GetString("Audit_Bucket_CreateSAS", Culture);

        public static string Audit_Bucket_DeleteBlobFile => ResourceManager.GetString("Audit_Bucket_DeleteBlobFile", Culture);

        public static string Audit_UploadPackageToPersonalWorkspace => ResourceManager.GetString("Audit_UploadPackageToPersonalWorkspace", Culture);

        public static string Audit_UploadPackageToExploredPersonalWorkspace => ResourceManager.GetString("Audit_UploadPackageToExploredPersonalWorkspace", Culture);

        public static string Audit_UploadPackageToFolderFeed => ResourceManager.GetString("Audit_UploadPackageToFolderFeed", Culture);

        public static string Audit_UploadPackageToTenantFeed => ResourceManager.GetString("Audit_UploadPackageToTenantFeed", Culture);

        public static string Audit_DirectoryObjects_UserProvisioned => ResourceManager.GetString("Audit_DirectoryObjects_UserProvisioned", Culture);

        public static string Audit_DirectoryObjects_UserMapped => ResourceManager.GetString("Audit_DirectoryObjects_UserMapped", Culture);

        public static string Audit_DirectoryObjects_PersonalWorkspaceSynchronized => ResourceManager.GetString("Audit_DirectoryObjects_PersonalWorkspaceSynchronized", Culture);
    }
}
