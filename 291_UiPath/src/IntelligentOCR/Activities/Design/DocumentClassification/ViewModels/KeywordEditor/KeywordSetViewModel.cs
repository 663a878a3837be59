/*
 * Holds one editable keyword set as a list of strings and turns it back into a Keyword for saving.
 * Sets loaded from stored data remember their original Keyword, so export keeps its confirmation
 * count, confidence and last update. Sets created in the editor export with a count of 1.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Windows.Input;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.Common;
using Keyword = UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning.Keyword;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.KeywordEditor
{
    internal class KeywordSetViewModel : StringListViewModel
    {
        private readonly Keyword _originalKeyword;

        // this command is populated by parent KeywordSetGroupViewModel
        public ICommand DeleteKeywordSetCommand { get; set; }

        /// <summary>
        /// Needed for DataGrid to create new underlying object
        /// </summary>
        public KeywordSetViewModel()
        {
        }

        public KeywordSetViewModel(IEnumerable<string> keywordList)
            : base(keywordList)
        {
        }

        /// <summary>
        /// Chains to the list constructor with the keyword's values, then keeps the original for
        /// ExportData.
        /// </summary>
        public KeywordSetViewModel(Keyword keywordData)
            : this(keywordData.Values)
        {
            _originalKeyword = keywordData;
        }

        public Keyword ExportData()
        {
            if (_originalKeyword == null)
            {
                // A set created in the editor has no original, so only the values and a
                // confirmation count of 1 are given.
                return new Keyword(this.ToImmutableArray(), 1);
            }
            else
            {
                return new Keyword(this.ToImmutableArray(),
                            _originalKeyword.NumberOfTimesConfirmed,
                            _originalKeyword.Confidence,
                            _originalKeyword.LastUpdated);
            }
        }
    }
}
