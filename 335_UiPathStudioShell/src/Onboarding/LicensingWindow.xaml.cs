/*
 * A ribbon-styled dialog window that shows a licensing view model as its data context. The
 * parameterless constructor builds the XAML and attaches the shared window behavior. The
 * view-model constructor chains to it and then sets the data context. On load, it hides two
 * template rectangles so the whole title bar shows, then sets the localized application title.
 */
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using JetBrains.Annotations;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Shell.Onboarding.ViewModels;

namespace UiPath.Studio.Shell.Onboarding
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public partial class LicensingWindow : RibbonWindow
    {
        public LicensingWindow()
        {
            InitializeComponent();
            new BaseWindowBehavior().Attach(this);
        }

        public LicensingWindow(LicenseViewModel licenseViewModel) : this()
        {
            DataContext = licenseViewModel;
        }

        private void RibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //This disables the UI elements which hide the title bar border, allowing the full title bar to be visible
            var template = Template;
            // The as casts and the ?. operators yield null when the template has no part with that
            // name or the part is of another type.
            var outerGrid = template.FindName("outerGrid", this) as System.Windows.Controls.Grid;
            (outerGrid?.FindName("glassExtensionBridge") as System.Windows.Shapes.Rectangle)
                .IfNotNull(glassExtensionBridge => glassExtensionBridge.Visibility = Visibility.Hidden);
            
            (outerGrid?.FindName("titleBarInnerBorder") as System.Windows.Shapes.Rectangle)
                .IfNotNull(titleBarInnerBorder => titleBarInnerBorder.Visibility = Visibility.Hidden);
            
            Title = LocalizationResources.strings.UiPathStudio_ApplicationTitle;
        }
    }
}
