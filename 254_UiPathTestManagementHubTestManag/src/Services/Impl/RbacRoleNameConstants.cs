namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

/// <summary>
/// The built-in roles, by the fixed ids that the migrations give them (UpdateRoleIds, the
/// Administrator and Project Creator fillings); they cannot be edited or deleted.
/// </summary>
public static class RbacRoleNameConstants
{
    public static readonly IReadOnlySet<Guid> StaticRoleIds = new HashSet<Guid>
    {
        Guid.Parse("4DF0EEE7-0100-0000-AE41-0B44C149D0C8"), // Project Owner
        Guid.Parse("B0C5F5B2-0200-0000-7A16-0B44C149D0C9"), // Test Manager
        Guid.Parse("E8FFE092-0300-0000-6324-0B44C149D0E0"), // Manual Tester
        Guid.Parse("35D3590F-0400-0000-76AB-0B44C149D0E0"), // Test Designer
        Guid.Parse("0C40A25D-0500-0000-76AB-0B44C149D0E0"), // Test Executor
        Guid.Parse("4B97E4E1-0600-0000-76AB-0B44C149D0E0"), // Read Only
        Guid.Parse("7D23CD90-83AE-4714-BB44-DE556A570363"), // Administrator
        Guid.Parse("E23138DE-B067-4826-BF3E-D7B3F5D9CDB2"), // Project Creator
    };
}
