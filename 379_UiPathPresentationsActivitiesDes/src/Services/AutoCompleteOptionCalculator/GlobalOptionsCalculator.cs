/*
 * Fallback calculator for property types without a dedicated calculator; it always returns an
 * empty option list.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.Services;

namespace UiPath.Presentations.Activities.Design.Services.AutoCompleteOptionCalculator
{
    internal class GlobalOptionsCalculator : IOptionsCalculator
    {
        public IEnumerable<AutoCompleteOption> GetOptions() => Enumerable.Empty<AutoCompleteOption>();
    }
}
