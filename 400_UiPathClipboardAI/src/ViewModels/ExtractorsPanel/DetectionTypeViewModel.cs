/*
 * Wraps one DetectionTypeInfo inside its owning section; changing the recommended flag copies that
 * flag to the section and makes this entry the section's selected detection type.
 */
using UiPath.ClipboardAI.Models;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels.ExtractorsPanel;

internal class DetectionTypeViewModel : BaseViewModel
{
    private bool _isRecommended;

    public DetectionTypeViewModel(DetectionTypeSectionViewModel section, DetectionTypeInfo detectionTypeInfo)
    {
        Section = section;
        DetectionTypeInfo = detectionTypeInfo;
    }

    public DetectionTypeSectionViewModel Section { get; }
    public DetectionTypeInfo DetectionTypeInfo { get; }

    public bool IsRecommended
    {
        get => _isRecommended;
        set
        {
            // The section is updated only when SetIfChanged reports a change, so assigning the
            // current value again leaves the section's flag and selection as they are.
            if (SetIfChanged(value, ref _isRecommended, nameof(IsRecommended)))
            {
                Section.IsRecommended = IsRecommended;
                Section.SelectedDetectionType = this;
            }
        }
    }
}
