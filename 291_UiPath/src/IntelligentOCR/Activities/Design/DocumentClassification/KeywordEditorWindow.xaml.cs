/*
 * Window for editing classifier keywords against a taxonomy. Its view model is built from a
 * keyword provider, a taxonomy provider, a dialog service and the window's Close method as the
 * close callback. Data is loaded once, on the first activation, without blocking the window. A
 * close attempt is cancelled unless the view model says closing is allowed or the user confirms.
 */
using System;
using System.ComponentModel;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.KeywordEditor;
using UiPath.TorvaVio.DocumentClassification.Storage;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.WPF.Dialog;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification
{
    /// <summary>
    /// Interaction logic for KeywordEditorWindow.xaml
    /// </summary>
    public partial class KeywordEditorWindow
    {
        private readonly KeywordEditorWindowViewModel _model;
        /// <summary>
        /// Activated fires each time the window regains focus, so this flag limits the load to the
        /// first activation.
        /// </summary>
        private bool _firstActivate = true;

        internal KeywordEditorWindow(IKeywordProvider keywordProvider, IFileTaxonomyProvider taxonomyProvider, string dataSourceHint)
        {
            _model = new KeywordEditorWindowViewModel(keywordProvider, taxonomyProvider, new ThemedDialogService(null), Close, dataSourceHint);
            DataContext = _model;
            InitializeComponent();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (_firstActivate)
            {
                _firstActivate = false;
                // Fire-and-forget load: the window stays responsive, and if the load faults, the
                // AggregateException is rethrown inside the continuation, which nothing here
                // awaits.
                _model.LoadDataFromProviders().ContinueWith(finished =>
                {
                    if (finished.IsFaulted)
                    {
                        throw finished.Exception;
                    }
                });
            }
        }

        private void WindowClosing(object sender, CancelEventArgs e)
        {
           // Short-circuit order means the confirmation is asked only when CanCloseWindow is
           // false; for example, false followed by the user declining gives Cancel = true, and the
           // window stays open.
           e.Cancel = !(_model.CanCloseWindow || _model.AskCloseConfirmation());
        }
    }
}
