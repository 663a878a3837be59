using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Common;

/// <summary>
/// The built-in (static) roles: the fixed ids that the role migrations give them. They can be
/// neither edited nor deleted.
/// </summary>
public static class RbacRoleNameConstants
{
    public static readonly Guid ProjectOwner = Guid.Parse("4DF0EEE7-0100-0000-AE41-0B44C149D0C8");
    public static readonly Guid TestManager = Guid.Parse("B0C5F5B2-0200-0000-7A16-0B44C149D0C9");
    public static readonly Guid ManualTester = Guid.Parse("E8FFE092-0300-0000-6324-0B44C149D0E0");
    public static readonly Guid TestDesigner = Guid.Parse("35D3590F-0400-0000-76AB-0B44C149D0E0");
    public static readonly Guid TestExecutor = Guid.Parse("0C40A25D-0500-0000-76AB-0B44C149D0E0");
    public static readonly Guid ReadOnly = Guid.Parse("4B97E4E1-0600-0000-76AB-0B44C149D0E0");
    public static readonly Guid Administrator = Guid.Parse("7D23CD90-83AE-4714-BB44-DE556A570363");
    public static readonly Guid ProjectCreator = Guid.Parse("E23138DE-B067-4826-BF3E-D7B3F5D9CDB2");

    public static readonly IReadOnlyCollection<Guid> StaticRoleIds = new HashSet<Guid>
    {
        ProjectOwner, TestManager, ManualTester, TestDesigner, TestExecutor, ReadOnly, Administrator, ProjectCreator
    };
}
