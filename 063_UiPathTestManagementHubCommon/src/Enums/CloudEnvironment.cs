/*
 * Cloud environment kinds; None is zero, the default when unset.
 */
namespace UiPath.TestManagementHub.Common.Enums;

public enum CloudEnvironment
{
    None = 0,
    NonGov = 1,
    Gov = 2,
    Community = 3
}
