using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.ViewModels;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.KeywordEditor
{
    /// <summary>
    /// One document type with its keyword sets; owns the delete command of every set it holds.
    /// </summary>
    internal class KeywordSetGroupViewModel : ViewModelBase
    {
        private bool _isViewCollapsed;
        private bool _isGroupDirty;

        public string DocumentTypeId { get; set; }
        public string DocumentDisplayName { get; set; }
        public ObservableCollection<KeywordSetViewModel> KeywordSetList { get; set; }
                                    = new ObservableCollection<KeywordSetViewModel>();

        public bool IsViewCollapsed
        {
            get => _isViewCollapsed;
            set
            {
                _isViewCollapsed = value;
                OnPropertyChanged(nameof(IsViewCollapsed));
            }
        }

        /// <summary>
        /// True after any add or delete in this group, or when any contained set reports dirty
        /// itself.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                if (_isGroupDirty)
                {
                    // no need to iterate, if this is true
                    // then the group is dirty
                    return true;
                }

                return KeywordSetList.Any(set => set.IsDirty);
            }
        }

        /// <summary>
        /// Receiving command on whether the user clicks Add New KeywordSet button
        /// </summary>
        public ICommand AddNewKeywordSetCommand =>
                                new RelayCommand(_ =>
                                {
                                    AddNewKeywordSet();
                                });

        internal void AddNewKeywordSet()
        {
            var newKeywordSetVM = new KeywordSetViewModel();
            PopulateDeleteCommand(newKeywordSetVM);
            KeywordSetList.Add(newKeywordSetVM);
            // The group stays dirty even if the new set is later deleted; the flag is never
            // cleared.
            _isGroupDirty = true;
            OnPropertyChanged(nameof(KeywordSetList));
        }

        internal void DeleteKeywordSetByReference(KeywordSetViewModel keywordSet)
        {
            // Only a set actually in this list marks the group dirty, so searching all groups for
            // a reference touches only its owner.
            if (KeywordSetList.Contains(keywordSet))
            {
                KeywordSetList.Remove(keywordSet);
                _isGroupDirty = true;
            }
        }

        /// <summary>
        /// Every set added to KeywordSetList must get this command, or its delete button does
        /// nothing.
        /// </summary>
        internal void PopulateDeleteCommand(KeywordSetViewModel keywordSet)
        {
            // it is kind of inconvenient to populate the command on the KeywordSetViewModel
            // because the command need to delete a reference in the parent KeywordSetList
            var deleteCommand = new RelayCommand(
                _ =>
                {
                    DeleteKeywordSetByReference(keywordSet);
                });
            keywordSet.DeleteKeywordSetCommand = deleteCommand;
        }
    }
}
