/*
 * Popup listing schema history entry previews in an observable collection, with a settable
 * selected entry.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Default;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ISchemaHistoryPopupViewModel : IPopupViewModel
    {
        ObservableCollection<HistoryEntryPreviewViewModel> History { get; }

        HistoryEntryPreviewViewModel SelectedEntry { get; set; }
    }
}
