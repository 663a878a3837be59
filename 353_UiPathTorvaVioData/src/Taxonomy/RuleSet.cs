using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.TorvaVio.Data.Taxonomy
{
    /// <summary>
    /// Transfer type for taxonomy field rule set.
    /// Not to be used outside of UiPath.TorvaVio.Data.
    /// </summary>
    internal class RuleSet
    {
        public readonly Criticality Criticality;

        public readonly ImmutableArray<Rule> Rules;

        /// <summary>
        /// Rules may be a default array; mapping from contracts always gives a filled one.
        /// </summary>
        public RuleSet(Criticality criticality, ImmutableArray<Rule> rules)
        {
            Criticality = criticality;
            Rules = rules;
        }
    }
}
