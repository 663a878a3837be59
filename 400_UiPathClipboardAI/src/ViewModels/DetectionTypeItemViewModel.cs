/*
 * One entry in the detection-type list; ToString returns Label so the list shows it, and
 * IsRecommended raises change notification to mark the recommended entry.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels
{
    internal class DetectionTypeItemViewModel : BaseViewModel
    {
        private bool _isRecommended;

        public string Label { get; set; }

        public DetectionType Type { get; set; }

        public bool IsRecommended
        {
            get => _isRecommended;
            set => SetIfChanged(value, ref _isRecommended);
        }

        public override string ToString() => Label;
    }
}
