/*
 * Tests a string by exact, case-sensitive match against the values of FeatureKeys' public fields,
 * read once by reflection at type initialization.
 */
using System.Linq;
using System.Reflection;

namespace System.Activities.ViewModels
{
    public static class FeatureChecker
    {
        private static string[] Features = typeof(FeatureKeys)
            .GetFields()
            .Select(f => (string)f.GetValue(null))
            .ToArray();

        public static bool HasFeature(string feature)
        {
            return Features.Contains(feature);
        }
    }
}
