/*
 * Builds the list of detection types shown for one section. The constructor keeps each info in the
 * section that is enabled or equal to the mandatory type, wraps it in a DetectionTypeViewModel
 * holding a back-reference to this section, and selects the first entry. AddDetectionTypeInfo
 * appends further entries later without changing the selection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Extensions;
using UiPath.ClipboardAI.Models;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels.ExtractorsPanel;

internal class DetectionTypeSectionViewModel : BaseViewModel
{
    private bool _isRecommended;

    public DetectionTypeSectionViewModel(DetectionTypeSectionInfo sectionInfo, DetectionTypeData mandatoryDetectionType)
    {
        SectionInfo = sectionInfo;
        var detectionTypes = SectionInfo.DetectionTypeInfos
            .Where(d => d.IsEnabled || d.AreEqual(mandatoryDetectionType))
            .Select(d => new DetectionTypeViewModel(this, d)).ToList();
        DetectionTypeViewModels = new ObservableCollection<DetectionTypeViewModel>(detectionTypes);
        // First() throws when the filter leaves nothing, so the section must hold at least one
        // enabled or mandatory info.
        SelectedDetectionType = DetectionTypeViewModels.First();
    }

    public DetectionTypeSectionInfo SectionInfo { get; }
    /// <summary>
    /// A single entry still counts as multiple when the section is None: count 1 with Section None
    /// gives true, and count 1 in any other section gives false.
    /// </summary>
    public bool MultiItems => DetectionTypeViewModels.Count > 1 || SectionInfo.Section == DetectionTypeSection.None;
    public bool IsRecommended
    {
        get => _isRecommended;
        set => SetIfChanged(value, ref _isRecommended);
    }
    public ObservableCollection<DetectionTypeViewModel> DetectionTypeViewModels { get; }
    public DetectionTypeViewModel SelectedDetectionType { get; set; }

    public DetectionTypeViewModel AddDetectionTypeInfo(DetectionTypeInfo detectionTypeInfo)
    {
        var viewModel = new DetectionTypeViewModel(this, detectionTypeInfo);
        DetectionTypeViewModels.Add(viewModel);
        return viewModel;
    }
}
