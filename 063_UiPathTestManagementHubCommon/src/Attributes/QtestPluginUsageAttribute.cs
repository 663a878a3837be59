/*
 * Third-party usage marker for the qTest plugin; adds nothing to its base.
 */
namespace UiPath.TestManagementHub.Common.Attributes;

public class QtestPluginUsageAttribute : ThirdPartyUsageAttribute
{
}
