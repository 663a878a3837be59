/*
 * String constants for the database layout: two schema names, table and column names, a few
 * constraint, catalog and tag names, and two size limits. Every member is const. Callers in other
 * assemblies therefore keep a compiled-in copy of a value until they are rebuilt. Many values
 * appear under two spellings, an upper-case TABLE_/COLUMN_ set and a PascalCase set, with
 * identical strings, so either spelling refers to the same name.
 */
namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

public static class MigrationConfig
{
    /// <summary>
    /// Schema for the core tables. CoreBackgroundTasksSetup passes the same string as a literal for
    /// its task and schedule stores.
    /// </summary>
    public const string SCHEMA = "tmcore";

    /// <summary>
    /// Project and test design tables. TABLE_TESTCASES and TABLE_TESTSTEPS have PascalCase twins
    /// with the same values further down.
    /// </summary>
    public const string TABLE_PROJECTS = "Projects";
    public const string TABLE_TESTCASES = "TestCases";
    public const string TABLE_TESTSTEPS = "TestSteps";
    public const string TABLE_PROJECT_SETTINGS = "ProjectSettings";

    /// <summary>
    /// Requirement tables. TABLE_REQUIREMENT_TESTCASE_ASSIGNMENTS equals
    /// TableRequirementTestCaseAssignments.
    /// </summary>
    public const string TABLE_REQUIREMENTS = "Requirements";
    public const string TABLE_REQUIREMENT_TESTCASE_ASSIGNMENTS = "RequirementTestCaseAssignments";

    public const string TABLE_TESTSETS = "TestSets";
    /// <summary>
    /// Its value is TestSetTestCaseAssignments, the same string as TableTestSetTestCaseAssignments.
    /// </summary>
    public const string TABLE_TABLE_TESETSET_TESTCASE_ASSIGNMENTS = "TestSetTestCaseAssignments";

    public const string TABLE_TESTEXECUTION = "TestExecutions";

    /// <summary>
    /// The same string as TableTestCaseLogs. CONSTRAINT_TESTCASELOG_PK below is PK_ followed by
    /// this table name.
    /// </summary>
    public const string TABLE_TESTCASELOG = "TestCaseLogs";
    public const string TABLE_TEST_CASE_LOG_ASSERTION = "TestCaseLogAssertions";

    /// <summary>
    /// Defects and ConnectorDefects are separate tables with separate constants.
    /// </summary>
    public const string TABLE_DEFECT = "Defects";
    public const string TABLE_CONNECTOR_DEFECT = "ConnectorDefects";

    public const string TABLE_OBJECT_LABELS = "ObjectLabels";

    public const string TABLE_CONNECTORS = "Connectors";

    public const string TABLE_CUSTOM_FIELD_DEFINITIONS = "CustomFieldDefinitions";
    public const string TABLE_CUSTOM_FIELD_VALUE = "CustomFieldValues";

    public const string TABLE_SETTINGS = "Settings";
    public const string TABLE_TENANTS = "Tenants";
    /// <summary>
    /// These two must stay equal to the literals in CoreBackgroundTasksSetup, which does not
    /// reference them.
    /// </summary>
    public const string TABLE_BACKGROUNDTASKS = "BackgroundTasks";
    public const string TableBackgroundTaskSchedules = "BackgroundTaskSchedules";
    public const string TABLE_MAINTENANCE_SESSIONS = "MaintenanceSessions";
    public const string TABLE_TENANT_MOVES = "TenantMoves";
    public const string TABLE_TENANT_MOVE_STEPS = "TenantMoveSteps";

    /// <summary>
    /// Log detail tables. COLUMN_TESTSTEPLOGS later holds the same string as TABLE_TESTSTEPLOGS.
    /// </summary>
    public const string TABLE_TESTSTEPLOGS = "TestStepLogs";
    public const string TABLE_ROBOTLOGS = "RobotLogs";
    
    /// <summary>
    /// Mixed naming styles continue here: TableObjectFilters, TableParameters and
    /// TableTestCaseLogResultOverride use PascalCase, while the rest of this block uses upper case.
    /// </summary>
    public const string TableObjectFilters = "ObjectFilters";
    public const string TABLE_DATABASECHECK = "DatabaseCheck";
    
    public const string TableParameters = "Parameters";
    public const string TableTestCaseLogResultOverride = "TestCaseLogResultOverride";
    public const string TABLE_VERSION_INFO = "VersionInfo"; 
    
    // Constraint names
    public const string CONSTRAINT_TESTCASELOG_PK = "PK_TestCaseLogs";
    
    /// <summary>
    /// Names tied to SQL Server full-text search: a catalog name and a feature tag.
    /// </summary>
    public const string SEARCH_CATALOG_NAME = "SearchCatalog";
    public const string TAG_FEATURE_SQL_SERVER_FULL_TEXT_SEARCH = "Feature_SqlServerFullTextSearch";
    
    /// <summary>
    /// Column names declared outside the main column block below.
    /// </summary>
    public const string COLUMN_ACCOUNT_NAME = "AccountName";
    public const string COLUMN_IS_AUTHORIZATION_ENABLED = "IsAuthorizationEnabled";

    public const string COLUMN_ISACTIVE = "IsActive";
    public const string COLUMN_OWNER_ID = "OwnerId";
    public const string TABLE_PROJECT_PERMISSIONS = "ProjectPermissions";
    public const string TABLE_USERS = "Users";
    
    /// <summary>
    /// The only schema in this class other than tmcore.
    /// </summary>
    public const string USERS_SCHEMA = "tmusr";

    /// <summary>
    /// Main column block. Some values repeat: COLUMN_TESTCASELOGID and COLUMN_TEST_CASE_LOG_ID are
    /// both TestCaseLogId, and COLUMN_ROBOT_NAME and COLUMN_ROBOTNAME are both RobotName.
    /// </summary>
    public const string COLUMN_ID                             = "Id";
    public const string COLUMN_PROJECT_ID                     = "ProjectId";
    public const string COLUMN_USER_ID                        = "UserId";
    public const string COLUMN_TENANT_ID                      = "TenantId";
    public const string COLUMN_CREATED                        = "Created";
    public const string COLUMN_CREATED_BY                     = "CreatedBy";
    public const string COLUMN_IS_OWNER                       = "IsOwner";
    public const string COLUMN_TESTCASELOGID                  = "TestCaseLogId";
    public const string COLUMN_TESTCASEID                     = "TestCaseId";
    public const string COLUMN_TESTEXECUTIONID                = "TestExecutionId";
    public const string COLUMN_TESTSTEPLOGS                   = "TestStepLogs";
    public const string COLUMN_TESTSTEPID                     = "TestStepId";
    public const string COLUMN_OBJECTID                       = "ObjectId";
    public const string COLUMN_OBJECTTYPE                     = "ObjectType";
    public const string COLUMN_ATTACHMENTID                   = "AttachmentId";
    public const string COLUMN_RESULT                         = "Result";
    public const string COLUMN_COMMENT                        = "Comment";
    public const string COLUMN_HASERROR                       = "HasError";
    public const string COLUMN_HASATTACHMENT                  = "HasAttachment";
    public const string COLUMN_ORDERNO                        = "OrderNo";
    public const string COLUMN_ACTIONTYPE                     = "ActionType";
    public const string COLUMN_DESCRIPTION                    = "Description";
    public const string COLUMN_EXPECTEDRESULT                 = "ExpectedResult";
    public const string COLUMN_CLIPBOARDDATA                  = "ClipboardData";
    public const string COLUMN_MESSAGE                        = "Message";
    public const string COLUMN_MIME_TYPE                      = "MimeType";
    public const string COLUMN_PAYLOAD                        = "Payload";
    public const string COLUMN_SUCCEEDED                      = "Succeeded";
    public const string COLUMN_STORAGE_LOCATION               = "StorageLocation";
    public const string COLUMN_TEST_CASE_LOG_ID                   = "TestCaseLogId";
    public const string COLUMN_HOST_MACHINE_NAME                  = "HostMachineName";
    public const string COLUMN_INFO                               = "Info";
    public const string COLUMN_INPUT_ARGUMENTS                    = "InputArguments";
    public const string COLUMN_OUTPUT_ARGUMENTS                   = "OutputArguments";
    public const string COLUMN_ROBOT_NAME                        = "RobotName";
    public const string COLUMN_AUTOMATION_PROJECT_NAME           = "AutomationProjectName";
    public const string COLUMN_AUTOMATION_TESTCASE_NAME          = "AutomationTestCaseName";
    public const string COLUMN_LEVEL                              = "Level";
    public const string COLUMN_TIMESTAMP                          = "Timestamp";
    public const string COLUMN_PROCESSNAME                        = "ProcessName";
    public const string COLUMN_ROBOTNAME                          = "RobotName";
    public const string COLUMN_WINDOWSIDENTITY                    = "WindowsIdentity";
    public const string COLUMN_NAME                               = "Name";
    public const string COLUMN_VALUE                              = "Value";
    /// <summary>
    /// A table name, although it sits among the column constants.
    /// </summary>
    public const string TABLE_TENANT_DECOMMISSION_AUDIT           = "TenantDecommissionAudit";
    
    public const string COLUMN_AUTOMATION_ID                      = "AutomationId";
    public const string COLUMN_OBJKEY                             = "ObjKey";
    public const string COLUMN_REQUIREMENT_ID                     = "RequirementId";
    public const string COLUMN_SYNC_COMPLETE                      = "SynchronizationComplete";

    /// <summary>
    /// PascalCase twins: Schema equals SCHEMA, and each Table constant here has the same value as
    /// its TABLE_ counterpart, for example TableTestExecutions and TABLE_TESTEXECUTION are both
    /// TestExecutions.
    /// </summary>
    public const string Schema = "tmcore";
    public const string TableTestExecutions = "TestExecutions";
    public const string TableTestCaseLogs = "TestCaseLogs";
    public const string TableTestSteps = "TestSteps";
    public const string TableTestCases = "TestCases";
    public const string TableRequirementTestCaseAssignments = "RequirementTestCaseAssignments";
    public const string TableTestSetTestCaseAssignments = "TestSetTestCaseAssignments";

    /// <summary>
    /// PascalCase column names. ColumnTestExecutionId, ColumnTestCaseId and ColumnProjectId repeat
    /// the values of COLUMN_TESTEXECUTIONID, COLUMN_TESTCASEID and COLUMN_PROJECT_ID.
    /// </summary>
    public const string ColumnTenantMoveId = "TenantMoveId";
    public const string ColumnOperationId = "OperationId";
    public const string ColumnCallbackUrl = "CallbackUrl";
    public const string ColumnOrganizationId = "OrganizationId";
    public const string ColumnDeletionTime = "DeletionTime";
    public const string ColumnEntity = "Entity";
    public const string ColumnIsDeleted = "IsDeleted";
    public const string ColumnRunId = "RunId";
    public const string ColumnTestExecutionId = "TestExecutionId";
    public const string ColumnTestCaseId = "TestCaseId";
    public const string ColumnVariationId = "VariationId";
    public const string ColumnFilterType = "FilterType";
    public const string ColumnFilterExpression = "FilterExpression";
    public const string ColumnUpdated = "Updated";
    public const string ColumnUpdatedBy = "UpdatedBy";
    public const string ColumnExecutionType = "ExecutionType";
    public const string ColumnExecutionStart = "ExecutionStart";
    public const string ColumnExecutionEnd = "ExecutionEnd";
    public const string ColumnExecutionFinished = "ExecutionFinished";
    public const string ColumnTestSetId = "TestSetId";
    public const string ColumnReportingDate = "ReportingDate";
    public const string ColumnSource = "Source";
    public const string ColumnStatus = "Status";
    public const string ColumnSourceDetails = "SourceDetails";
    public const string ColumnProjectId = "ProjectId";
    public const string ColumnEnableCoverage = "EnableCoverage";
    public const string ColumnDefaultValue = "DefaultValue";
    public const string ColumnHint = "Hint";
    public const string ColumnEnforceExecutionOrder = "EnforceExecutionOrder";
    public const string ColumnExecutionOrder = "ExecutionOrder";
    /// <summary>
    /// OriginalResult, CurrentResult and Reason sit beside TableTestCaseLogResultOverride by naming
    /// only. This class does not tie any column to a table.
    /// </summary>
    public const string ColumnOriginalResult = "OriginalResult";
    public const string ColumnCurrentResult = "CurrentResult";
    public const string ColumnReason = "Reason";
    public const string ColumnProjectTimeZone = "ProjectTimeZone";

    /// <summary>
    /// Only the constraint name is defined here. The columns it covers are set wherever it is used.
    /// </summary>
    public const string UniqueConstraintNameObjectIdObjectType = "UC_Name_ObjectId_ObjectType";

    /// <summary>
    /// The only non-string members of the class: size limits of 2048 and 256.
    /// </summary>
    public const int MaxSizeLargeString = 2048;
    public const int MaxSizeShortString = 256;
}
