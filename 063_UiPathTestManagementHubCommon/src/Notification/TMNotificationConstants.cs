/*
 * String constants for notifications: event names, the publisher name, placeholder keys, a date
 * format and default values.
 */
namespace UiPath.TestManagementHub.Common.Notification;

public static class TMNotificationConstants
{
    /// <summary>
    /// Event names are dot-separated, area then action, e.g. ProjectMigration.Import.Failed; the
    /// token-limit failure adds one segment to the AI failure name.
    /// </summary>
    public const string TestExecutionFinished = "TestExecution.Finished";
    public const string TestExecutionStarted = "TestExecution.Started";
    public const string TestExecutionCancelled = "TestExecution.Cancelled";
    public const string ProjectMigrationImportCompleted = "ProjectMigration.Import.Completed";
    public const string ProjectMigrationImportFailed = "ProjectMigration.Import.Failed";
    public const string ProjectMigrationExportCompleted = "ProjectMigration.Export.Completed";
    public const string ProjectMigrationExportFailed = "ProjectMigration.Export.Failed";
    public const string AIGenerateTestCasesSuccess = "AI.GenerateTestCases.Success";
    public const string AIGenerateTestCasesFailure = "AI.GenerateTestCases.Failure";
    public const string AIGenerateTestCasesFailureTokenLimitReached = "AI.GenerateTestCases.Failure.TokenLimitReached";

    public const string PublisherName = "Testmanager";
    /// <summary>
    /// Placeholder keys are camelCase, one per value substituted into notification text; each must
    /// match its key in the text exactly.
    /// </summary>
    public const string TestExecutionNamePlaceHolder = "testExecutionName";
    public const string TimestampPlaceHolder = "timestamp";
    public const string UserNamePlaceHolder = "userName";
    public const string ProjectNamePlaceHolder = "projectName";
    public const string RedirectUrlPlaceHolder = "redirectUrl";
    public const string ExpiryInDaysPlaceHolder = "expiryInDays";
    public const string ProjectMigrationJobIdPlaceHolder = "projectMigrationJobId";
    public const string ProjectFilePlaceHolder = "projectFile";
    /// <summary>
    /// Month comes before day, with hyphens between date parts.
    /// </summary>
    public const string DatetimeFormat = "MM-dd-yyyy HH:mm:ss tt";

    /// <summary>
    /// A default user name, then two requirement keys in the same camelCase style as the
    /// placeholders.
    /// </summary>
    public const string DefaultUserName = "user";
    public const string RequirementObjKey = "requirementObjKey";
    public const string RequirementName = "requirementName";
}
