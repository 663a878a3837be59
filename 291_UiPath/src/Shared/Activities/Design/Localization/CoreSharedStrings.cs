/*
 * Supplies three localized designer strings through a lazily created shared instance. The
 * constructor copies them once from the generated resources class, so an existing instance keeps
 * the texts of the culture that was active when it was built.
 */
namespace UiPath.Shared.Activities.Design.Localization
{
    internal class CoreSharedStrings
    {
        public static CoreSharedStrings Instance
        {
            get
            {
                // The constructor is public, so instances other than this shared one can also
                // exist.
                s_Instance = s_Instance ?? new CoreSharedStrings();
                return s_Instance;
            }
        }
        private static CoreSharedStrings s_Instance;

        public string DefaultLabelText { get; }

        public string ExpressionDialogTitle { get; }

        public string ThisIsThat { get; }

        public CoreSharedStrings()
        {
            DefaultLabelText = UiPath.IntelligentOCR.Activities.Design.Properties.UiPath_IntelligentOCR_Activities_Design.DefaultLabelText;
            ExpressionDialogTitle = UiPath.IntelligentOCR.Activities.Design.Properties.UiPath_IntelligentOCR_Activities_Design.ExpressionEditorDialogTitle;
            ThisIsThat = UiPath.IntelligentOCR.Activities.Design.Properties.UiPath_IntelligentOCR_Activities_Design.ThisIsThat;
        }
    }
}
