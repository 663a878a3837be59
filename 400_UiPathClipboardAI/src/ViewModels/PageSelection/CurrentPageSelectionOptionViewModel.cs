/*
 * A page-selection option that narrows the indicated document to the single page the user
 * indicated. Choosing it sends a one-page range to the shared page-selection callback.
 */
using UiPath.ClipboardAI.Properties;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.ViewModels.PageSelection;

internal class CurrentPageSelectionOptionViewModel : IPageSelectionOptionViewModel
{
    private readonly IndicateElementData _indicatedData;
    private readonly IPageSelectionCallback _pageSelectionCallback;

    public CurrentPageSelectionOptionViewModel(IndicateElementData indicatedData, IPageSelectionCallback pageSelectionCallback)
    {
        _indicatedData = indicatedData;
        _pageSelectionCallback = pageSelectionCallback;
    }

    public string Name => UiPath_ClipboardAI.CurrentPage;

    public string NumberOfPages => UiPath_ClipboardAI.OnePage;

    public void Select()
    {
        // Start and end both take FilePageIndex, so the range covers exactly one page in
        // FilePageRange's index base. The returned task is not awaited here.
        _pageSelectionCallback.UpdateRange(new FilePageRange(_indicatedData.FilePageIndex, _indicatedData.FilePageIndex)).DoNotAwait();
    }

    public override string ToString()
    {
        // Returning Name lets list controls that fall back to ToString show the option's label.
        return Name;
    }
}
