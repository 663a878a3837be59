/*
 * Third-party usage marker for the Jira plugin; adds nothing to its base.
 */
namespace UiPath.TestManagementHub.Common.Attributes;

public class JiraPluginUsageAttribute : ThirdPartyUsageAttribute
{
}
