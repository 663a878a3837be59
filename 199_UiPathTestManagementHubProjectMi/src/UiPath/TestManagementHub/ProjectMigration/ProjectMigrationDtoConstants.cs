/*
 * Shared constants for migration packages: a version string, maximum property lengths, folder and
 * file names, and default values for export options. As consts they are copied into each assembly
 * that uses them, so a changed value reaches a caller only after that caller is rebuilt.
 */
namespace UiPath.TestManagementHub.ProjectMigration;
public static class ProjectMigrationDtoConstants
{
    /// <summary>
    /// Version100 is the only version string defined here.
    /// </summary>
    public const string Version100 = "1.0.0";
    // Max lengths for validation attributes
    public const int VeryShortPropertyLength = 128;
    public const int ShortPropertyLength = 255;
    public const int MediumPropertyLength = 1024;
    /// <summary>
    /// Consts used in migration package json
    /// </summary>
    // Folder Names
    public const string FolderObjects = "objects";
    /// <summary>
    /// Top-level folder names. FolderAttachments and FolderAttachmentsInfo share the leaf name at
    /// different depths, so choose by the level meant.
    /// </summary>
    public const string FolderTestCases = "testcases";
    public const string FolderAttachments = "attachments";
    public const string FolderCustomFieldValues = "customfieldvalues";
    public const string FolderObjectLabels = "objectlabels";
    public const string FolderRequirements = "requirements";
    public const string FolderTestSets = "testsets";
    public const string FolderRequirementTestCaseAssignments = "requirementtestcaseassignments";
    public const string FolderTestSetTestCaseAssignments = "testsettestcaseassignments";
    public const string FolderTestSteps = "teststeps";
    // Specific Sub-Folder Relative Paths
    public const string FolderAttachmentsInfo = FolderObjects + "/attachments";
    public const string FolderObjectLabelsInfo = FolderObjects + "/objectlabels";
    public const string FolderDefectsInfo = FolderObjects + "/defects";
    public const string FolderRequirementsInfo = FolderObjects + "/requirements";
    public const string FolderTestCaseLogsInfo = FolderObjects + "/testcaselogs";
    public const string FolderTestCasesInfo = FolderObjects + "/testcases";
    public const string FolderTestExecutionsInfo = FolderObjects + "/testexecutions";
    public const string FolderTestSetsInfo = FolderObjects + "/testsets";
    public const string FolderTestSetTestCaseAssignmentsInfo = FolderObjects + "/testsettestcaseassignments";
    public const string FolderRequirementTestCaseAssignmentsInfo = FolderObjects + "/requirementtestcaseassignments";
    public const string FolderTestStepLogsInfo = FolderObjects + "/teststeplogs";
    public const string FolderTestStepsInfo = FolderObjects + "/teststeps";
    public const string FolderManifest = "";
    public const string FolderCustomFieldValuesInfo = FolderObjects + "/customfieldvalues";
    // File Names
    public const string FileManifest = "manifest.json";
    /// <summary>
    /// Each File constant packs two comma-separated names into one string, e.g. FileTestCases
    /// splits on ',' into testcases-1.json and testcases-2.json; taken whole, it is not a usable
    /// file name.
    /// </summary>
    public const string FileTestCases = "testcases-1.json,testcases-2.json";
    public const string FileTestSets = "testsets-1.json,testsets-2.json";
    public const string FileRequirements = "requirements-1.json,requirements-2.json";
    public const string FileTestSteps = "teststeps-1.json,teststeps-2.json";
    public const string FileObjectLabels = "objectlabels-1.json,objectlabels-2.json";
    public const string FileTestExecutions = "testexecutions-1.json,testexecutions-2.json";
    public const string FileTestCaseLogs = "testcaselogs-1.json,testcaselogs-2.json";
    public const string FileTestStepLogs = "teststeplogs-1.json,teststeplogs-2.json";
    public const string FileTestsetTestCaseAssignments = "testsettestcaseassignments-1.json,testsettestcaseassignments-2.json";
    public const string FileRequirementTestCaseAssignments = "requirementtestcaseassignments-1.json,requirementtestcaseassignments-2.json";
    public const string FileAttachments = "attachments-1.json,attachments-2.json";
    public const string FileDefects = "defects-1.json,defects-2.json";
    public const string FileCustomfieldValues = "customfieldvalues-1.json,customfieldvalues-2.json";
    /// <summary>
    ///     Options default values, needed for api behavior settings
    /// </summary>
    public const bool PreserveAutomationInformationDefaultValue = true;
    public const bool ExportRequirementsDefaultValue = true;
    public const bool ExportTestCasesDefaultValue = true;
    public const bool ExportTestSetsDefaultValue = true;
    public const bool ExportObjectLabelsDefaultValue = true;
    public const bool ExportCustomFieldValuesDefaultValue = true;
    public const bool ExportAttachmentsDefaultValue = true;
    public const bool IncludeAutomationInformationDefaultValue = true;
}
