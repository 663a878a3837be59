/*
 * Exposes the template list control's bindable inputs as WPF dependency properties: the document
 * types with their templates, and whether editing controls are shown. Both values live in the
 * dependency property system, so a containing view can supply them through data binding.
 */
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.ViewModels;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Views
{
    /// <summary>
    /// TemplateListControl.xaml 的交互逻辑
    /// </summary>
    internal partial class TemplateListControl : UserControl
    {
        public static readonly DependencyProperty DocumentTypesWithTemplatesProperty =
            DependencyProperty.Register(nameof(DocumentTypesWithTemplates),
                typeof(ObservableCollection<DocumentTypeViewModel>), typeof(TemplateListControl));

        public static readonly DependencyProperty ShowEditingControlsProperty =
            DependencyProperty.Register(nameof(ShowEditingControls), typeof(bool), typeof(TemplateListControl));

        public TemplateListControl()
        {
            InitializeComponent();
        }

        public ObservableCollection<DocumentTypeViewModel> DocumentTypesWithTemplates
        {
            get => (ObservableCollection<DocumentTypeViewModel>) GetValue(DocumentTypesWithTemplatesProperty);
            set => SetValue(DocumentTypesWithTemplatesProperty, value);
        }

        /// <summary>
        /// Registered without metadata, so it reads false until something sets it.
        /// </summary>
        public bool ShowEditingControls
        {
            get => (bool) GetValue(ShowEditingControlsProperty);
            set => SetValue(ShowEditingControlsProperty, value);
        }

        /// <summary>
        /// Evaluated on each read against the current collection; it is false for an empty
        /// collection and true as soon as one document type reports HasTemplate.
        /// </summary>
        public bool HasAtLeastOneTemplate => DocumentTypesWithTemplates.Any(docType => docType.HasTemplate);
    }
}
