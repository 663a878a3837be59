/*
 * Contract for anything that produces a sequence of autocomplete options.
 */
using System.Collections.Generic;
using UiPath.Activities.Contracts.Services;

namespace UiPath.Presentations.Activities.Design.Services.AutoCompleteOptionCalculator
{
    internal interface IOptionsCalculator
    {
        public IEnumerable<AutoCompleteOption> GetOptions();
    }
}
