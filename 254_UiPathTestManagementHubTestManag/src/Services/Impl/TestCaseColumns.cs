namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

/// <summary>
/// The columns of the test case export, in the order the export writes them; their names are the
/// column headers.
/// </summary>
public enum TestCaseColumns
{
    ObjKey,
    Name,
    Description,
    Labels,
    CreatedBy,
    Created,
    UpdatedBy,
    Updated,
    CustomFieldValue,
    Requirements,
    Manual,
    Automated
}
