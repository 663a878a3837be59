/*
 * Source entry view model exposing its matched destination identifier and pill state, and
 * receiving loading, query change and pill removal notifications.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.ViewModels.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IStructuredSourceEntryViewModel
    {
        string MatchedDestinationIdentifier { get; }

        bool IsPillEnabled { get; }

        void NotifyElementLoading();

        void NotifyQueryChanged(QueryElementViewModel queryElement);

        void NotifyPillRemoved();
    }
}
