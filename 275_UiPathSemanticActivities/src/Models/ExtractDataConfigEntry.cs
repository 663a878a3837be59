/*
 * One saved extraction setup for an application, browser and URL. Matches decides whether another
 * entry describes the same target, and the config service uses it to choose which stored entry to
 * replace.
 */
using UiPath.UIAutomationNext.API.Models;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models.ExtractData;

namespace UiPath.Semantic.Activities.Models
{
    internal class ExtractDataConfigEntry : IConfigDataEntry
    {
        public string? Application { get; set; } 
        public NBrowserType BrowserType { get; set; } 
        public string? Url { get; set; } 
        public TargetAnchorableDto Target { get; set; }
        public TargetAnchorableDto? NextLink { get; set; } 
        public ExtractType ExtractionType { get; set; } 
        public string? Settings { get; set; } 
        public string? Metadata { get; set; }
        public LimitType LimitType { get; set; }
        public int LimitCount { get; set; }
        public long Timestamp { get; set; }

        public bool Matches(IConfigDataEntry configEntry)
        {
            var savedConfig = configEntry as ExtractDataConfigEntry;

            if (savedConfig is null)
            {
                return false;
            }

            var matches = false;

            // Each selector argument that is set on this entry is compared with the other entry's;
            // either one being equal is enough. If both are empty here, nothing matches, not even
            // an identical entry.
            if (!Target.FullSelectorArgument.IsNullOrEmpty())
            {
                matches = savedConfig.Target.FullSelectorArgument == Target.FullSelectorArgument;
            }

            if (!Target.FuzzySelectorArgument.IsNullOrEmpty())
            {
                matches = matches || savedConfig.Target.FuzzySelectorArgument == Target.FuzzySelectorArgument;
            }

            return matches;
        }
    }
}
