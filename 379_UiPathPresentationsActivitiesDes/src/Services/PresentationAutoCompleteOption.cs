/*
 * An autocomplete option with an extra settable GroupKey string.
 */
using UiPath.Activities.Contracts.Services;

namespace UiPath.Presentations.Activities.Design.Services
{
    internal class PresentationAutoCompleteOption : AutoCompleteOption
    {
        public string GroupKey { get; set; }
    }
}
