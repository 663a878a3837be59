/*
 * Carries the outcome of a trigger test: an item display name, result descriptions, an argument
 * name, and the values that did and did not match. The copy constructor assigns each property
 * across.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.ViewModels.Triggers
{
    [ExcludeFromCodeCoverage]
    public class TestTriggerResponse
    {
        public TestTriggerResponse()
        {
        }

        public TestTriggerResponse(TestTriggerResponse other)
        {
            if (other == null)
            {
                // A null source leaves every property at its default.
                return;
            }

            ItemDisplayName = other.ItemDisplayName;
            MatchingFilterDescription = other.MatchingFilterDescription;
            NonMatchingFilterDescription = other.NonMatchingFilterDescription;
            ResultDescription = other.ResultDescription;
            FullResultDescription = other.FullResultDescription;
            ArgumentName = other.ArgumentName;
            // Only the list references are copied, so both instances refer to the same list
            // objects.
            MatchingValues = other.MatchingValues;
            NonMatchingValues = other.NonMatchingValues;
        }

        public string ItemDisplayName { get; set; }

        [Obsolete]
        public string MatchingFilterDescription { get; set; }

        [Obsolete]
        public string NonMatchingFilterDescription { get; set; }

        [Obsolete]
        public string ResultDescription { get; set; }

        public string FullResultDescription { get; set; }

        public string ArgumentName { get; set; }

        public IReadOnlyList<MatchingValue> MatchingValues { get; set; }

        public IReadOnlyList<MatchingValue> NonMatchingValues { get; set; }
    }

    /// <summary>
    /// Wraps a single value, which may be of any type, so matching and non-matching results can be
    /// listed uniformly.
    /// </summary>
    public class MatchingValue
    {
        public object Value { get; set; }
    }
}
