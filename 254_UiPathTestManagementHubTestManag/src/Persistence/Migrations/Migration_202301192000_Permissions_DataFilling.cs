/*
 * Seeds rbac.RolePermissions with a fixed permission list for each role. Up empties the table,
 * then for each role in the map inserts one row per permission, finding the role's Id by its Name
 * in rbac.Roles. Larger role lists are built from smaller ones: Project Owner is Test Manager plus
 * project settings, edit and delete, and Manual Tester and Test Executor are the read set plus one
 * execute permission and defect linking. Down deletes all rows.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
[Migration(202301192000)]
[ExcludeFromCodeCoverage]
public class Migration_202301192000_Permissions_DataFilling : Migration
{
    /// <summary>
    /// Each constant is the exact text stored in the Permission column.
    /// </summary>
    private const string _projectRead = "Project.Read";
    private const string _projectEdit = "Project.Edit";
    private const string _projectDelete = "Project.Delete";

    private const string _testSetCreateEdit = "TestSet.Create_Edit";
    private const string _testSetRead = "TestSet.Read";
    private const string _testSetDelete = "TestSet.Delete";

    private const string _manualExecute = "ManualExecute";
    private const string _automatedExecute = "AutomatedExecute";

    private const string _testCaseCreateEdit = "TestCase.Create_Edit";
    private const string _testCaseRead = "TestCase.Read";
    private const string _testCaseDelete = "TestCase.Delete";

    private const string _requirementCreateEdit = "Requirement.Create_Edit";
    private const string _requirementRead = "Requirement.Read";
    private const string _requirementDelete = "Requirement.Delete";

    private const string _testExecutionRead = "TestExecution.Read";
    private const string _testExecutionEdit = "TestExecution.Edit";
    private const string _testExecutionDelete = "TestExecution.Delete";

    private const string _defectLinkUnlink = "Defect.Link";

    private const string _projectSettingsCrud = "ProjectSettings.CRUD";

    #region data
    /// <summary>
    /// Test Designer gets 12 permissions: read, create/edit and delete on test sets, test cases and
    /// requirements, plus project read, execution read and defect linking, but no execute
    /// permission.
    /// </summary>
    private static readonly List<string> _testDesignerPermissions = new()
    {
        _projectRead, _testSetRead, _testSetCreateEdit, _testSetDelete,
        _testCaseRead, _testCaseCreateEdit, _testCaseDelete,
        _requirementRead, _requirementCreateEdit, _requirementDelete,
        _testExecutionRead, _defectLinkUnlink
    };

    /// <summary>
    /// The five read permissions; used on their own for Read Only and as the base of the Manual
    /// Tester and Test Executor lists.
    /// </summary>
    private static readonly List<string> _readPermissions = new()
    {
        _projectRead, _testSetRead, _testCaseRead, _requirementRead,
        _testExecutionRead
    };

    private static readonly List<string> _manualExecutePermissions = new()
    {
        _manualExecute
    };

    private static readonly List<string> _automatedExecutePermissions = new()
    {
        _automatedExecute
    };

    private static readonly List<string> _projectSettingsPermissions = new()
    {
        _projectSettingsCrud
    };

    private static readonly List<string> _defectPermission = new()
    {
        _defectLinkUnlink
    };

    /// <summary>
    /// Test Manager gets 16 permissions: the Test Designer list plus both execute permissions and
    /// edit and delete on test executions.
    /// </summary>
    private static readonly List<string> _testManagerPermissions = new()
    {
        _projectRead, _testSetRead, _testSetCreateEdit, _testSetDelete,
        _testCaseRead, _testCaseCreateEdit, _testCaseDelete,
        _requirementRead, _requirementCreateEdit, _requirementDelete,
        _manualExecute, _automatedExecute, _testExecutionRead, _testExecutionEdit,
        _testExecutionDelete, _defectLinkUnlink
    };

    /// <summary>
    /// Concat builds a lazy sequence that FillRolePermissions enumerates later; it yields 16 + 1 +
    /// 2 = 19 permissions.
    /// </summary>
    private static readonly IEnumerable<string> _projectOwnerPermissions = _testManagerPermissions.Concat(_projectSettingsPermissions).Concat(new[] { _projectEdit, _projectDelete });

    /// <summary>
    /// 5 read permissions + ManualExecute + Defect.Link = 7.
    /// </summary>
    private static readonly IEnumerable<string> _manualTesterPermissions = _readPermissions.Concat(_manualExecutePermissions).Concat(_defectPermission);

    /// <summary>
    /// 5 read permissions + AutomatedExecute + Defect.Link = 7.
    /// </summary>
    private static readonly IEnumerable<string> _testExecutorPermissions = _readPermissions.Concat(_automatedExecutePermissions).Concat(_defectPermission);

    /// <summary>
    /// Keys must equal Name values in rbac.Roles; a key with no matching role makes the INSERT ...
    /// SELECT return no rows, so nothing is inserted for it.
    /// </summary>
    private static readonly Dictionary<string, IEnumerable<string>> _rolePermissionsMap = new()
    {
        { "Test Designer", _testDesignerPermissions },
        { "Manual Tester", _manualTesterPermissions },
        { "Test Executor", _testExecutorPermissions },
        { "Test Manager", _testManagerPermissions },
        { "Project Owner", _projectOwnerPermissions },
        { "Read Only", _readPermissions }
    };
    #endregion data

    public override void Up()
    {
        // Clearing first means that after Up the table holds only the rows inserted below.
        Execute.Sql("TRUNCATE TABLE [rbac].[RolePermissions];");
        FillRolePermissions();
    }

    public override void Down()
    {
        Delete.FromTable("RolePermissions").InSchema("rbac").AllRows();
    }

    private void FillRolePermissions()
    {
        // {0} receives the permission and {1} the role name, both inside single quotes; Created
        // and Updated both take the server's current time.
        var insert = @"INSERT INTO rbac.RolePermissions 
                                ([Permission], [RoleId],
                                 [Created], [Updated])
	                            SELECT '{0}', [Id], GETDATE(), GETDATE()
	                                FROM rbac.Roles WHERE [Name] = '{1}'";

        foreach (var kvp in _rolePermissionsMap)
        {
            var roleName = kvp.Key;
            var permissions = kvp.Value;

            foreach (var permission in permissions)
            {
                // One statement per role and permission pair: 12 + 7 + 7 + 16 + 19 + 5 = 66
                // statements, each inserting one row for every role row with that name.
                Execute.Sql(string.Format(insert, permission, roleName));
            }
        }
    }
}
