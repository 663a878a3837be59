/*
 * WPF code-behind for the wizard's user control. It only loads its XAML and adds TopContent, an
 * object-typed dependency property that hosts can set to any content. SharedSizeGroup_Labels is a
 * public constant group name for label columns.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Contracts;
using UiPath.Studio.Shared.Services;
using Wizard = ActiproSoftware.Windows.Controls.Wizard;

namespace UiPath.Studio.Plugin.Workflow.NewItemWizard
{
    /// <summary>
    /// Interaction logic for NewItemWizardControl.xaml
    /// </summary>
    public partial class NewItemWizardControl : UserControl
    {
        public const string SharedSizeGroup_Labels = "SharedSizeGroup_Labels";
        public static readonly DependencyProperty TopContentProperty = DependencyProperty.Register(
             nameof(TopContent), typeof(object), typeof(NewItemWizardControl));
        public NewItemWizardControl()
        {
            InitializeComponent();
        }

        public object TopContent
        {
            get => GetValue(TopContentProperty);
            set => SetValue(TopContentProperty, value);
        }
    }
}
