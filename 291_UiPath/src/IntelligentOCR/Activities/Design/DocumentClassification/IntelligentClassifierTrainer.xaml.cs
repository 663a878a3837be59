/*
 * Modal dialog for training one document type. The view model receives that document type, a
 * dialog service owned by this window and a callback that closes it. On Start Training, the files
 * and OCR choice currently held by this window are copied into the view model, and the training
 * command runs only if it reports it can execute.
 */
using System.Collections.ObjectModel;
using System.Windows;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.IntelligentClassifier;
using UiPath.TorvaVio.WPF.Controls.Models;
using UiPath.TorvaVio.WPF.Dialog;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification
{
    /// <summary>
    /// Interaction logic for IntelligentClassifierTrainer.xaml
    /// </summary>
    public partial class IntelligentClassifierTrainer
    {
        private readonly TrainerViewModel _viewModel;

        internal IntelligentClassifierTrainer(DocumentTypeViewModel documentType)
        {
            var dialogService = new ThemedDialogService(this);
            this._viewModel = new TrainerViewModel(documentType, dialogService, () => this.Close());
            // DataContext is assigned before InitializeComponent, so the XAML bindings see the
            // view model from the start.
            this.DataContext = this._viewModel;
            this.InitializeComponent();
        }


        /// <summary>
        /// Only read when the start button is clicked; later changes are not forwarded to the view
        /// model.
        /// </summary>
        public ObservableCollection<string> SelectedFiles { get; set; }

        public OcrSelectionResult SelectedOcr { get; set; }
        
        private void StartTrainingButtonClick(object sender, RoutedEventArgs e)
        {
            this._viewModel.SelectedFiles = SelectedFiles;
            this._viewModel.SelectedOcr = SelectedOcr;

            // When CanExecute returns false the click does nothing and gives no message.
            if(this._viewModel.StartTrainingCommand.CanExecute(null))
            {
                this._viewModel.StartTrainingCommand.Execute(null);
            }
        }
    }
}
