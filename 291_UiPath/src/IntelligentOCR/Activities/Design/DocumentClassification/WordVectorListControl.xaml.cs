/*
 * User control that exposes three dependency properties so a parent can bind them: a collection of
 * document type view models and two boolean display flags. The CLR properties are plain
 * GetValue/SetValue wrappers, and the constructor only loads the XAML.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.IntelligentClassifier;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification
{
    /// <summary>
    /// Interaction logic for WordVectorListControl.xaml
    /// </summary>
    internal partial class WordVectorListControl
    {
        /// <summary>
        /// Registered without metadata, so the default is null and no change callback runs when a
        /// new collection is assigned.
        /// </summary>
        public static readonly DependencyProperty DocumentTypesWithTemplatesProperty =
            DependencyProperty.Register("DocumentTypesWithTemplates",
                typeof(ObservableCollection<DocumentTypeViewModel>), typeof(WordVectorListControl));

        /// <summary>
        /// Registered without metadata, so the flag defaults to false until a parent sets or binds
        /// it.
        /// </summary>
        public static readonly DependencyProperty ShowEditingControlsProperty =
            DependencyProperty.Register("ShowEditingControls",
                typeof(bool), typeof(WordVectorListControl));

        public static readonly DependencyProperty ShowManualKeywordsProperty =
            DependencyProperty.Register("ShowManualKeywords",
                typeof(bool), typeof(WordVectorListControl));

        public WordVectorListControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// WPF bindings set the dependency property directly, not through this wrapper, so logic
        /// added to these accessors would not run on binding updates.
        /// </summary>
        public ObservableCollection<DocumentTypeViewModel> DocumentTypesWithTemplates
        {
            get => (ObservableCollection<DocumentTypeViewModel>)this.GetValue(DocumentTypesWithTemplatesProperty);
            set => this.SetValue(DocumentTypesWithTemplatesProperty, value);
        }

        public bool ShowEditingControls
        {
            get => (bool)this.GetValue(ShowEditingControlsProperty);
            set => this.SetValue(ShowEditingControlsProperty, value);
        }

        public bool ShowManualKeywords
        {
            get => (bool)this.GetValue(ShowManualKeywordsProperty);
            set => this.SetValue(ShowManualKeywordsProperty, value);
        }
    }
}
