/*
 * Data object carrying an identifier and a display name for a test trigger filter.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.ViewModels.Triggers
{
    [ExcludeFromCodeCoverage]
    public class TestTriggerFilter
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
    }
}
