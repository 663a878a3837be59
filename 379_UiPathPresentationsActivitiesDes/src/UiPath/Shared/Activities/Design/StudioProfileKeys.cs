/*
 * Names the Business and Development Studio profiles as string keys.
 */
namespace UiPath.Shared.Activities.Design
{
	internal static class StudioProfileKeys
	{
		internal const string Business = "Business";
		internal const string Development = "Development";
	}
}
