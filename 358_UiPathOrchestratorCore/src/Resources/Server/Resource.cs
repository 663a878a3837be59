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
    }
}
