/*
 * Window that hosts the intelligent classifier view model over a keyword vector provider and a
 * taxonomy provider. The view model gets TrainDoctype as its callback for training a document
 * type. The constructor does not load data; callers start that through LoadDataFromProviders.
 */
using System.Threading.Tasks;
using System.Windows;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.IntelligentClassifier;
using UiPath.TorvaVio.DocumentClassification.Storage;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.WPF.Dialog;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification
{
    /// <summary>
    /// Interaction logic for IntelligentClassifierWindow.xaml
    /// </summary>
    public partial class IntelligentClassifierWindow
    {
        private readonly IntelligentClassifierViewModel _model;

        internal IntelligentClassifierWindow(IKeywordVectorProvider provider, IFileTaxonomyProvider taxonomyProvider, string dataSourceHint)
        {
            InitializeComponent();
            new IntelligentClassifierTrainer(null);

            _model = new IntelligentClassifierViewModel(this, provider, taxonomyProvider, new ThemedDialogService(this), dataSourceHint, TrainDoctype);

            DataContext = _model;
        }

        public Task LoadDataFromProviders()
        {
            // Returns the view model's task so the caller decides whether to await the load.
            return _model.LoadDataFromProviders();
        }

        private void TrainDoctype(DocumentTypeViewModel model)
        {
            // A new trainer is created for each request, and ShowDialog blocks this window until
            // it closes.
            var window = new IntelligentClassifierTrainer(model);
            window.ShowDialog();
        }
    }
}
