/*
 * Holds the page-selection choices for an indicated element, with a page-range option first and a
 * current-page option second. It forwards the user's pick to the chosen option's Select.
 */
using UiPath.UIAutomationNext.Activities.Design.ViewModels;
using UiPath.UIAutomationNext.Extensions;
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.ViewModels.PageSelection;

internal class PagesSelectionViewModel : BaseViewModel
{
    private IPageSelectionOptionViewModel _selectedOption;

    public PagesSelectionViewModel(IndicateElementData indicatedData, IPageSelectionCallback pageSelectionCallback)
    {
        // Selection is enabled only for PDFs with more than one page. Otherwise the constructor
        // stops here, and Options and SelectedOption stay null.
        IsEnabled = indicatedData.FilePath?.IsPdfFile() == true && indicatedData.FilePageMaxCount > 1;

        if (!IsEnabled)
        {
            return;
        }

        // Entries that come from history are shown read-only.
        IsEditable = !indicatedData.IsFromHistory;

        Options =
        [
            new RangePageSelectionOptionViewModel(indicatedData, pageSelectionCallback),
            new CurrentPageSelectionOptionViewModel(indicatedData, pageSelectionCallback)
        ];
        // Assigning the field rather than the property keeps the default range option from running
        // Select during construction.
        _selectedOption = Options[0];
    }

    public IPageSelectionOptionViewModel SelectedOption
    {
        get => _selectedOption;
        set
        {
            // Re-selecting the current option does nothing. A real change calls Select on the
            // newly chosen option.
            if (!SetIfChanged(value, ref _selectedOption))
            {
                return;
            }

            _selectedOption.Select();
        }
    }

    public IPageSelectionOptionViewModel[] Options { get; }

    public bool IsEnabled { get; }

    public bool IsEditable { get; }
}
