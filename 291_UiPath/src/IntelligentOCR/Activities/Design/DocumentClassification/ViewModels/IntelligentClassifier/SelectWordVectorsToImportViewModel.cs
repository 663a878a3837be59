/*
 * Lets the user pick which document types' keyword vectors to import. The window binds to
 * DocumentTypes, and both commands set SelectedWordVectors and then close the window through the
 * supplied callback. The caller reads SelectedWordVectors once the window has closed: null means
 * the user cancelled, while an array, possibly empty, means Import was pressed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.ViewModels;
using static UiPath.TorvaVio.Utils.Check;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.IntelligentClassifier
{
    internal class SelectWordVectorsToImportViewModel : ViewModelBase
    {
        private readonly Action _closeWindowAction;

        private ObservableCollection<DocumentTypeViewModel> _documentTypes;

        public ObservableCollection<DocumentTypeViewModel> DocumentTypes
        {
            get => _documentTypes;
            set
            {
                _documentTypes = value;
                OnPropertyChanged(nameof(DocumentTypes));
            }
        }
        public RelayCommand ImportCommand { get; }
        public RelayCommand CancelCommand { get; }
        public AggregateDocumentKeywordVector[] SelectedWordVectors { get; private set; }

        public SelectWordVectorsToImportViewModel(
            System.Collections.Generic.IEnumerable<DocumentTypeViewModel> documentTypes,
            Action closeWindowAction
            )
        {
            NotNull(documentTypes, nameof(documentTypes));
            NotNull(closeWindowAction, nameof(closeWindowAction));

            // Copies the incoming sequence into a new observable collection, so later changes to
            // the caller's sequence don't reach the list shown here.
            _documentTypes = new ObservableCollection<DocumentTypeViewModel>(documentTypes);
            _closeWindowAction = closeWindowAction;

            ImportCommand = new RelayCommand(CloseWithDocumentTypesSelected);
            CancelCommand = new RelayCommand(CloseWithCancel);
        }

        private void CloseWithDocumentTypesSelected()
        {
            // Keeps only selected types and drops those with no keyword vector data, so three
            // selected types where one has none give an array of two.
            SelectedWordVectors = _documentTypes.Where(docType => docType.Selected)
                                         .Select(docType => docType.CurrentKeywordVectorData)
                                         .WhereNotNull()
                                         .ToArray();
            _closeWindowAction();
        }

        private void CloseWithCancel()
        {
            // Null rather than an empty array lets the caller tell Cancel apart from Import with
            // nothing usable selected.
            SelectedWordVectors = null;
            _closeWindowAction();
        }
    }
}
