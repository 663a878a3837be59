/*
 * Seeds rbac.RolePermissions by granting a fixed set of permission strings to six named roles.
 * Permission names are constants grouped into static lists, and a name-to-permissions map combines
 * those lists for each role. Up walks that map and issues one INSERT ... SELECT per role and
 * permission, looking up the role's Id by name in rbac.Roles, so the roles must already exist when
 * this migration runs. Down reverses it by emptying rbac.RolePermissions.
 */
using FluentMigrator;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [ExcludeFromCodeCoverage]
    [Migration(202207080101)] // yyyyMMddHHmm
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    public class Migration_202207080101_Permissions_DataFilling : Migration
    {
        /// <summary>
        /// These strings are written verbatim into the Permission column, so changing a value here
        /// changes what new inserts store but leaves rows already in the database as they are.
        /// </summary>
        private const string _projectRead = "Project.Read";
        private const string _projectEdit = "Project.Edit";
        private const string _projectDelete = "Project.Delete";

        private const string _testSetCreate = "TestSet.Create";
        private const string _testSetRead = "TestSet.Read";
        private const string _testSetEdit = "TestSet.Edit";
        private const string _testSetDelete = "TestSet.Delete";
        private const string _testSetTestCaseAssignment = "TestSet.TestCaseAssignment";
        private const string _testSetManualExecute = "TestSet.ManualExecute";
        private const string _testSetAutomatedExecute = "TestSet.AutomatedExecute";

        private const string _testCaseCreate = "TestCase.Create";
        private const string _testCaseRead = "TestCase.Read";
        private const string _testCaseEdit = "TestCase.Edit";
        private const string _testCaseDelete = "TestCase.Delete";

        private const string _requirementCreate = "Requirement.Create";
        private const string _requirementRead = "Requirement.Read";
        private const string _requirementEdit = "Requirement.Edit";
        private const string _requirementDelete = "Requirement.Delete";
        private const string _requirementTestCaseAssignment = "Requirement.TestCaseAssignment";

        private const string _taskCapture = "TaskCapture";

        private const string _testExecutionRead = "TestExecution.Read";
        private const string _testExecutionEdit = "TestExecution.Edit";
        private const string _testExecutionDelete = "TestExecution.Delete";

        private const string _projectSettingsCrud = "ProjectSettings.CRUD";

        /// <summary>
        /// Holds 17 permissions: create, read, edit and delete on test sets, test cases and
        /// requirements, both test-case assignments, task capture, and read on the project and on
        /// executions; it grants no execute permission and no edit or delete on executions.
        /// </summary>
        private static readonly List<string> _testDesignerPermissions = new()
            {
                _projectRead,
                _testSetRead,
                _testSetCreate,
                _testSetEdit,
                _testSetDelete,
                _testSetTestCaseAssignment,
                _testCaseRead,
                _testCaseCreate,
                _testCaseEdit,
                _testCaseDelete,
                _requirementRead,
                _requirementCreate,
                _requirementEdit,
                _requirementDelete,
                _requirementTestCaseAssignment,
                _taskCapture,
                _testExecutionRead
            };

        /// <summary>
        /// The five read permissions form the base of the Manual Tester, Test Executor and Read
        /// Only roles; the first two each add one execute permission, giving 6 each.
        /// </summary>
        private static readonly List<string> _readPermissions = new()
        {
            _projectRead,
            _testSetRead,
            _testCaseRead,
            _requirementRead,
            _testExecutionRead
        };

        private static readonly List<string> _manualExecutePermissions = new()
        {
            _testSetManualExecute,
        };

        private static readonly List<string> _automatedExecutePermissions = new()
        {
            _testSetAutomatedExecute,
        };

        private static readonly List<string> _projectSettingsPermissions = new()
        {
            _projectSettingsCrud
        };

        /// <summary>
        /// Contains the designer's set plus both execute permissions and TestExecution edit and
        /// delete, 21 in total.
        /// </summary>
        private static readonly List<string> _testManagerPermissions = new()
        {
            _projectRead,
            _testSetRead,
            _testSetCreate,
            _testSetEdit,
            _testSetDelete,
            _testSetTestCaseAssignment,
            _testCaseRead,
            _testCaseCreate,
            _testCaseEdit,
            _testCaseDelete,
            _requirementRead,
            _requirementCreate,
            _requirementEdit,
            _requirementDelete,
            _requirementTestCaseAssignment,
            _taskCapture,
            _testSetManualExecute,
            _testSetAutomatedExecute,
            _testExecutionRead,
            _testExecutionEdit,
            _testExecutionDelete
        };

        /// <summary>
        /// Concat is lazy, so this sequence is rebuilt from the lists each time it is enumerated;
        /// it yields the 21 manager permissions, then ProjectSettings.CRUD, then Project.Edit and
        /// Project.Delete, 24 in total.
        /// </summary>
        private static readonly IEnumerable<string> _projectOwnerPermissions = _testManagerPermissions.Concat(_projectSettingsPermissions)
            .Concat(new string[]
            {
                _projectEdit,
                _projectDelete,
            });

        /// <summary>
        /// Static initializers run in textual order, so this map must stay below the list fields it
        /// reads; placed above them, it would read those fields while they are still null. For each
        /// role that matches, Up inserts 17 + 6 + 6 + 21 + 24 + 5 = 79 rows.
        /// </summary>
        private static readonly Dictionary<string, IEnumerable<string>> _rolePermissionsMap = new()
        {
            { "Test Designer", _testDesignerPermissions },
            { "Manual Tester", _readPermissions.Concat(_manualExecutePermissions) },
            { "Test Executor", _readPermissions.Concat(_automatedExecutePermissions) },
            { "Test Manager", _testManagerPermissions },
            { "Project Owner", _projectOwnerPermissions },
            { "Read Only", _readPermissions}
        };


        public override void Up()
        {
            FillRolePermissions();
        }

        public override void Down()
        {
            // Removes every row of rbac.RolePermissions, including rows that Up did not insert.
            Delete.FromTable("RolePermissions").InSchema("rbac").AllRows();
        }

        private void FillRolePermissions()
        {
            // {0} receives the permission and {1} the role name. If no role has that name, the
            // SELECT returns nothing and that permission is skipped without error; if several
            // roles share the name, each one gets a row. Created and Updated both take the
            // database server's current time.
            const string insertFormat = @"INSERT INTO rbac.RolePermissions 
                                ([Permission], [RoleId],
                                 [Created], [Updated])
	                            SELECT '{0}', [Id], GETDATE(), GETDATE()
	                                FROM rbac.Roles WHERE [Name] = '{1}'";

            foreach (var permissionsForRole in _rolePermissionsMap)
            {
                foreach (var permission in permissionsForRole.Value)
                {
                    var roleName = permissionsForRole.Key;
                    // Doubling single quotes stops a quote inside a name from ending the SQL
                    // string literal; for example, Owner's becomes 'Owner''s'. Each call queues a
                    // separate statement.
                    Execute.Sql(string.Format(insertFormat, permission.Replace("'", "''"), roleName.Replace("'", "''")));
                }
            }
        }
    }
}
