/*
 * Holds feature flags as two parallel lists, where Values[i] is the setting for Keys[i].
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class FeatureFlagsDto
    {
        public List<string> Keys { get; set; }

        public List<string> Values { get; set; }

        public bool IsFeatureEnabled(string feature)
        {
            var index = Keys.IndexOf(feature);

            // Only true when the key is found and its value parses as true, ignoring case; IndexOf
            // picks the first of any duplicate keys.
            return index >= 0 && bool.TryParse(Values[index], out var isEnabled) && isEnabled;
        }
    }
}
