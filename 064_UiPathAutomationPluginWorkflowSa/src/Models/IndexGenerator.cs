/*
 * A per-instance counter that hands out sequential indexes.
 */
namespace UiPath.Automation.Plugin.Workflow.Satellite.Models
{
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public sealed class IndexGenerator
    {
        private int _index;

        public int GetIndex()
        {
            // Post-increment returns the value from before the increment, so a fresh instance
            // yields 0, then 1, then 2.
            return _index++;
        }
    }
}
