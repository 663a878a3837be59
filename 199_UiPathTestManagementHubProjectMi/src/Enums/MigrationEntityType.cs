/*
 * Kinds of object a migration logs, numbered 0 to 17, followed by alias names that reuse those
 * numbers rather than adding new ones.
 */
namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

public enum MigrationEntityType
{
    None = 0,
    Project = 1, 
    TestCase = 2,
    TestSet = 3,
    Requirement = 4,
    ObjectLabel = 5,
    TestStep = 6,
    TestStepLog = 7,
    TestExecution = 8,
    TestCaseLog = 9,
    Attachment = 10,
    TestSetTestCaseAssignment = 11,
    RequirementTestCaseAssignment = 12,
    Defect = 13,
    CustomFieldValue = 14,
    // the object types that attachments and labels are held by
    Component = 15,
    TestData = 16,
    Queue = 17,
    // other names the migration steps give the same kinds
    Test = TestCase,
    TestCaseRequirement = Requirement,
    ObjectRepository = ObjectLabel,
    CustomField = CustomFieldValue,
    TestObject = CustomFieldValue,
    TestSetLog = TestStepLog,
    TestAssignment = TestSetTestCaseAssignment,
    TestCaseTestCaseMapping = TestSetTestCaseAssignment,
    RequirementTestCaseMapping = RequirementTestCaseAssignment,
    ObjectProcessed = TestCaseLog,
    ExecutionProcessed = TestExecution
}
