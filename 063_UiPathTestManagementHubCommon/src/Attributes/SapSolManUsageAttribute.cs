/*
 * Third-party usage marker for SAP Solution Manager; adds nothing to its base.
 */
namespace UiPath.TestManagementHub.Common.Attributes;

public class SapSolManUsageAttribute : ThirdPartyUsageAttribute
{
}
