/*
 * Code-behind for the ExtractUnstructuredData designer, built on the shared UI automation base
 * designer.
 */
using System.Windows.Controls;
using UiPath.Platform.ObjectLibrary;
using UiPath.Semantic.Activities.Design.ViewModels;
using UiPath.UIAutomationNext.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.Designers;
using UiPath.UIAutomationNext.Activities.Design.Contracts;

namespace UiPath.Semantic.Activities.Design.Designers
{
    internal partial class ExtractUnstructuredDataDesigner : BaseActivityDesigner, IActivityDesigner2, IActivityScopeAwareDesigner
    {
        public ExtractUnstructuredDataDesigner()
        {
            // The view model is assigned before InitializeComponent, so it exists when the XAML
            // controls are built.
            ViewModel = new ExtractUnstructuredDataViewModel();
            InitializeComponent();
        }

        /// <summary>
        /// Hands the XAML-named PreviewControl to the base designer as its target preview.
        /// </summary>
        protected override UiPath.UIAutomationNext.Activities.Design.Controls.TargetPreviewControl TargetPreviewControl => PreviewControl;
    }
}
