/*
 * Presents one document type's keyword-vector training state in the classifier designer, exposing
 * the trained file count, the top first-page terms and the full term list as bindable values. The
 * constructor, UpdateWithTraining and DeleteTraining all set CurrentKeywordVectorData and then
 * call UpdateTrainingRelatedField, which rebuilds the count and both term lists from it. IsDirty
 * compares the current vector against a baseline kept from construction or from the last
 * CommitChanges. Every change to Selected is reported to the owner through the supplied callback.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.Common;
using UiPath.IntelligentOCR.Activities.Design.Properties;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.ViewModels;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.IntelligentClassifier
{
    internal class DocumentTypeViewModel : ViewModelBase
    {
        /// <summary>
        /// Caps FirstPageWordVector at the 50 highest-scoring first-page terms; WordVector has no
        /// cap.
        /// </summary>
        private const int VectorWordDisplayLimit = 50;
        private readonly Action _selectedAction;
        private bool _isViewCollapsed;
        private int _trainedFileCount;
        private StringListViewModel _firstPageWordVector;
        private StringListViewModel _wordVector;
        /// <summary>
        /// Baseline vector from construction or the last CommitChanges; DeleteTraining checks it to
        /// decide whether clearing counts as a change.
        /// </summary>
        private AggregateDocumentKeywordVector _originalDocumentKeywordVector;
        private bool _isDirty;
        private bool _selected;
        private string _warningText;

        public DocumentTypeViewModel(
            DocumentType taxonomyDoctype,
            AggregateDocumentKeywordVector documentKeywordVector,
            Action<DocumentTypeViewModel> trainAction,
            Action selectedAction)
        {
            // Only selectedAction is checked here; when taxonomyDoctype is null,
            // documentKeywordVector must be non-null because its VectorId is read below.
            Check.NotNull(selectedAction, nameof(selectedAction));

            _selectedAction = selectedAction;
            _isViewCollapsed = true;
            _originalDocumentKeywordVector = documentKeywordVector;

            CurrentKeywordVectorData = documentKeywordVector;

            ManualKeywords = new ObservableCollection<StringListViewModel>();
            StartTrainingCommand = new RelayCommand(() =>
            {
                trainAction(this);
            });
            DeleteTrainingCommand = new RelayCommand(
                _ => DeleteTraining(),
                _ => CanDeleteTraining());

            // A type absent from the taxonomy uses the vector id as both its id and its display
            // name, and MissingFromTaxonomy records that case.
            DocumentTypeId = taxonomyDoctype != null ? taxonomyDoctype.DocumentTypeId : documentKeywordVector.VectorId;
            DocumentDisplayName = taxonomyDoctype != null ? taxonomyDoctype.Name : documentKeywordVector.VectorId;
            MissingFromTaxonomy = taxonomyDoctype == null;

            // A null initial vector yields a count of 0 and two empty lists, so WordVector is
            // never null when HasBeenTrained reads it.
            UpdateTrainingRelatedField();
        }

        public ICommand StartTrainingCommand { get; }

        public ICommand DeleteTrainingCommand { get; }

        public string DocumentTypeId { get; }

        public string DocumentDisplayName { get; }

        public bool MissingFromTaxonomy { get; }

        public bool Selected
        {
            get
            {
                return _selected;
            }

            set
            {
                _selected = value;
                OnPropertyChanged(nameof(Selected));
                // The owner callback runs on every set, even when the value is unchanged, and only
                // after the change notification.
                _selectedAction();
            }
        }

        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }

            set
            {
                _isDirty = value;
                OnPropertyChanged(nameof(IsDirty));
            }
        }

        public int TrainedFileCount
        {
            get
            {
                return _trainedFileCount;
            }

            set
            {
                _trainedFileCount = value;
                OnPropertyChanged(nameof(TrainedFileCount));
                // TrainedFileCount feeds HasBeenTrained and TrainedOnFormattedText, so both are
                // re-notified here.
                OnPropertyChanged(nameof(HasBeenTrained));
                OnPropertyChanged(nameof(TrainedOnFormattedText));
            }
        }

        public bool ShowManualKeywords { get; }

        public StringListViewModel FirstPageWordVector
        {
            get
            {
                return _firstPageWordVector;
            }

            set
            {
                _firstPageWordVector = value;
                OnPropertyChanged(nameof(FirstPageWordVector));
                // VectorWordCountText is re-notified, but it counts the current vector's
                // first-page terms rather than this capped list.
                OnPropertyChanged(nameof(HasBeenTrained));
                OnPropertyChanged(nameof(VectorWordCountText));
            }
        }

        public StringListViewModel WordVector
        {
            get
            {
                return _wordVector;
            }

            set
            {
                _wordVector = value;
                OnPropertyChanged(nameof(WordVector));
                OnPropertyChanged(nameof(HasBeenTrained));
                OnPropertyChanged(nameof(VectorWordCountText));
            }
        }

        public ObservableCollection<StringListViewModel> ManualKeywords { get; }

        public bool IsViewCollapsed
        {
            get
            {
                return _isViewCollapsed;
            }

            set
            {
                _isViewCollapsed = value;
                OnPropertyChanged(nameof(IsViewCollapsed));
            }
        }

        public string WarningText
        {
            get
            {
                return _warningText;
            }

            set
            {
                _warningText = value;
                OnPropertyChanged(nameof(WarningText));
                OnPropertyChanged(nameof(HasWarnings));
            }
        }

        public bool HasWarnings => !string.IsNullOrEmpty(WarningText);

        /// <summary>
        /// True if either the document count is positive or any term exists, so a vector with terms
        /// but zero documents still counts as trained.
        /// </summary>
        public bool HasBeenTrained => TrainedFileCount > 0 || WordVector.Any();

        public bool HasManualKeywordSets => ManualKeywords.Count > 0;

        public string TrainedOnFormattedText
        {
            get
            {
                return string.Format(UiPath_IntelligentOCR_Activities_Design.IntelligentClassifierWindow_TrainedOnNumber, TrainedFileCount);
            }
        }

        public string VectorWordCountText
        {
            get
            {
                // Counts every first-page term, not just the displayed ones: with 120 terms the
                // text shows 120 while the list holds 50. A null vector gives 0.
                return string.Format(WordCountFormat, CurrentKeywordVectorData?.FirstPageVector?.TermsWithScores.Count() ?? 0);
            }
        }

        public string ManualWordCountText
        {
            get
            {
                return string.Format(WordCountFormat, ManualWordCount);
            }
        }

        public AggregateDocumentKeywordVector CurrentKeywordVectorData { get; private set; }

        /// <summary>
        /// Sums the item counts of all manual keyword sets; the seed of 0 makes an empty collection
        /// give 0.
        /// </summary>
        private int ManualWordCount => ManualKeywords.Select(k => k.Count()).Aggregate(0, (a, b) => a + b);

        private string WordCountFormat => UiPath_IntelligentOCR_Activities_Design.IntelligentClassifierWindow_WordCount;

        internal void CommitChanges()
        {
            // The current vector becomes the new baseline, so a later delete is compared against
            // it.
            IsDirty = false;
            _originalDocumentKeywordVector = CurrentKeywordVectorData;
        }

        public void UpdateWithTraining(AggregateDocumentKeywordVector documentKeywordVector)
        {
            // Any applied training marks the type dirty, even if the new vector equals the old
            // one.
            IsDirty = true;
            CurrentKeywordVectorData = documentKeywordVector;
            UpdateTrainingRelatedField();
        }

        private bool CanDeleteTraining()
        {
            return HasBeenTrained;
        }

        private void DeleteTraining()
        {
            // Dirty only if a baseline existed. For example, if a type started untrained and was
            // trained in this session, deleting returns it to the null baseline, so IsDirty
            // becomes false.
            IsDirty = _originalDocumentKeywordVector != null;

            CurrentKeywordVectorData = null;
            UpdateTrainingRelatedField();
        }

        private void UpdateTrainingRelatedField()
        {
            // Each setter below raises its own notifications, so the count is updated before the
            // lists are replaced.
            var documentKeywordVector = CurrentKeywordVectorData;
            TrainedFileCount = documentKeywordVector?.DocumentCount ?? 0;
            // Terms are sorted by descending score before Take, so the cap keeps the
            // highest-scoring terms.
            FirstPageWordVector = documentKeywordVector != null
                ? new StringListViewModel(documentKeywordVector.FirstPageVector.TermsWithScores.OrderByDescending(t => t.Score).Select(t => t.Term).Take(VectorWordDisplayLimit))
                : new StringListViewModel();
            WordVector = documentKeywordVector != null
                ? new StringListViewModel(documentKeywordVector.TermsWithScores.OrderByDescending(t => t.Score).Select(t => t.Term))
                : new StringListViewModel();
        }
    }
}
