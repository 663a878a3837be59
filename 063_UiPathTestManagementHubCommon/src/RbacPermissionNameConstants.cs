/*
 * Permission name strings for role-based checks, plus two arrays that group them.
 * ProjectScopedPermissions lists all 21 constants declared before the role-management block; the
 * role permissions and Project.Create are not in it. ProjectScopedReadPermissions holds the five
 * project-level Read permissions, not Role.Read.
 */
namespace UiPath.TestManagementHub.Common;

public static class RbacPermissionNameConstants
{
    /// <summary>
    /// Const values are compiled into the assemblies that use them, so changing a string here needs
    /// those assemblies rebuilt to take effect.
    /// </summary>
    public const string ProjectRead = "Project.Read";
    public const string ProjectEdit = "Project.Edit";
    public const string ProjectDelete = "Project.Delete";
    public const string TestSetCreateEdit = "TestSet.Create_Edit";
    public const string TestSetRead = "TestSet.Read";
    public const string TestSetDelete = "TestSet.Delete";
    public const string ManualExecute = "ManualExecute";
    public const string AutomatedExecute = "AutomatedExecute";
    public const string TestCaseCreateEdit = "TestCase.Create_Edit";
    public const string TestCaseRead = "TestCase.Read";
    public const string TestCaseDelete = "TestCase.Delete";
    public const string RequirementCreateEdit = "Requirement.Create_Edit";
    public const string RequirementRead = "Requirement.Read";
    public const string RequirementDelete = "Requirement.Delete";
    public const string TestExecutionRead = "TestExecution.Read";
    public const string TestExecutionCreateEdit = "TestExecution.Create_Edit";
    public const string TestExecutionDelete = "TestExecution.Delete";
    public const string DefectLinkUnlink = "Defect.Link";
    public const string ProjectSettingsCrud = "ProjectSettings.CRUD";
    public const string AITestGenerate = "AI.TestGenerate";
    public const string TestCaseLogOverrideResult = "TestCaseLog.OverrideResult";

    // Role management permissions
    public const string RoleCreateEdit = "Role.Create_Edit";
    public const string RoleRead = "Role.Read";
    public const string RoleDelete = "Role.Delete";
    public const string RoleAssign = "Role.Assign";
    /// <summary>
    /// Project.Create is grouped with the role permissions and is not part of either array.
    /// </summary>
    public const string ProjectCreate = "Project.Create";

    /// <summary>
    /// Only this list and the read list below group permissions; a new project permission has to be
    /// added here by hand to be included.
    /// </summary>
    public static readonly string[] ProjectScopedPermissions =
    {
        ProjectRead,
        ProjectEdit,
        ProjectDelete,
        TestSetCreateEdit,
        TestSetRead,
        TestSetDelete,
        ManualExecute,
        AutomatedExecute,
        TestCaseCreateEdit,
        TestCaseRead,
        TestCaseDelete,
        RequirementCreateEdit,
        RequirementRead,
        RequirementDelete,
        TestExecutionRead,
        TestExecutionCreateEdit,
        TestExecutionDelete,
        DefectLinkUnlink,
        ProjectSettingsCrud,
        AITestGenerate,
        TestCaseLogOverrideResult
    };

    /// <summary>
    /// A subset of ProjectScopedPermissions; its order differs from the order the constants are
    /// declared in.
    /// </summary>
    public static readonly string[] ProjectScopedReadPermissions =
    {
        TestCaseRead,
        RequirementRead,
        ProjectRead,
        TestExecutionRead,
        TestSetRead
    };
}
