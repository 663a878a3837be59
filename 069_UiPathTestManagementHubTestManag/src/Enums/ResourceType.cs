/*
 * Lists resource kinds; Project is 1, so the default value 0 matches no member.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Enums
{
    public enum ResourceType
    {
        Project = 1,
    }
}
