/*
 * Feature type codes, compared against the string in Feature.Type.
 */
namespace UiPath.Licensing.Library.Core.Models
{
    public static class FeatureType
	{
		public const string Boolean = "BOOL";
		public const string Generic = "GENERIC";
	}
}
