namespace UiPath.TestManagementHub.Common.Enums;

/// <summary>
/// Kind of test management object an attachment, search entry or task capture item belongs to.
/// </summary>
public enum ObjectType
{
    Project,
    Requirement,
    TestCase,
    TestSet,
    TestExecution,
    TestCaseExecution,
    TestSetExecution,
    TestCaseLog,
    TestStepLog,
    TestSetTestCaseAssignment,
    TestExecutionItem,
    TestAttachment,
    Defect,
    Execution,
    ServiceTestCase,
    Component,
    TestData,
    Queue,
    Requirements,
    TestCases,
    TestSets,
    Tc,
    Ts,
    DocumentUnderstandingProject
}
