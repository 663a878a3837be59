/*
 * Wraps an editable list of strings that can be read or replaced as one formatted string through
 * KeywordListFormatter and KeywordListParser. It also reports whether the list still equals the
 * snapshot taken at construction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UiPath.TorvaVio.WPF.ViewModels;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.Common
{
    internal class StringListViewModel : ViewModelBase, IEnumerable<string>
    {
        private readonly string[] _originalList = new string[0];

        public StringListViewModel(){}
        public StringListViewModel(IEnumerable<string> keywordList)
        {
            List = keywordList.ToList();
            // Takes a separate copy, so later edits to List do not move the baseline. With the
            // parameterless constructor the baseline is empty, and any item makes the list dirty.
            _originalList = List.ToArray();
        }

        public bool IsDirty => !ListIsEqualToOriginal();
        public string ListAsString 
        {
            get => KeywordListFormatter.FormatVBasic(List);
            set => List = KeywordListParser.Parse(value);
        }

        private List<string> List { get; set; } = new List<string>();

        /// <summary>
        /// Returns this so that calls can be chained.
        /// </summary>
        public StringListViewModel Add(string keyword)
        {
            List.Add(keyword);
            OnPropertyChanged(nameof(List));

            return this;
        }

        public IEnumerator<string> GetEnumerator()
        {
            return List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return List.GetEnumerator();
        }

        /// <summary>
        /// The count check comes first because Zip stops at the shorter sequence. Elements are then
        /// compared with ==, in order: ["a","b"] against ["b","a"] is not equal.
        /// </summary>
        private bool ListIsEqualToOriginal()
        {
            if (List.Count != _originalList.Length)
            {
                return false;
            }

            return !List.Zip(_originalList, (a, b) => a == b).Contains(false);
        }
    }
}
