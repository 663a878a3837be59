/*
 * Four string constants for tenant decommission code; TestManager is all lower case, so exact
 * comparisons must match that case.
 */
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Constants;


public static class TenantDecommissionConstants
{
    public const string Tenant = "Tenant";
    public const string TestManager = "testmanager";
    public const string Deleted = "Deleted";
    public const string Deleting = "Deleting";
}
