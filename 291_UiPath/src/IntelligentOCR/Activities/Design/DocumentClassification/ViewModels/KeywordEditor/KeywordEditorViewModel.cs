/*
 * Builds and exports the data behind the keyword editor. LoadData turns a taxonomy plus stored
 * classification keywords into one group per document type, sorted by display name. ExportData
 * turns the edited groups back into classification information. Until LoadData runs, EditorData is
 * null, IsLoading is true and IsDirty reports false.
 */
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning;
using UiPath.TorvaVio.WPF.ViewModels;
using Resources = UiPath.IntelligentOCR.Activities.Design.Properties.UiPath_IntelligentOCR_Activities_Design;

using Keyword = UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning.Keyword;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.KeywordEditor
{
    internal class KeywordEditorViewModel : ViewModelBase
    {
        public ImmutableList<KeywordSetGroupViewModel> EditorData { get; set; }

        public bool IsLoading => EditorData == null;

        internal void LoadData(DocumentTaxonomy taxonomyData, ImmutableArray<ClassificationInformation> keywordsData)
        {
            EditorData = RebuildEditorData(taxonomyData, keywordsData);

            OnPropertyChanged(nameof(EditorData));
            OnPropertyChanged(nameof(IsLoading));
        }

        /// <summary>
        /// Requires LoadData to have run. Keyword sets with no entries are left out, while a group
        /// with no sets is still exported with an empty array.
        /// </summary>
        internal ImmutableArray<ClassificationInformation> ExportData()
            => EditorData.Select(
                item => new ClassificationInformation(
                            item.DocumentTypeId,
                            item.KeywordSetList
                                .Where(ks => ks.Any())
                                .Select(ks => ks.ExportData())
                                .ToImmutableArray()
                        )
            ).ToImmutableArray();

        private static ImmutableList<KeywordSetGroupViewModel> RebuildEditorData(DocumentTaxonomy taxonomy, ImmutableArray<ClassificationInformation> classificationList)
        {
            // Keys are lowercased ids, so "Invoice" and "invoice" share one group; the first
            // spelling seen keeps its id and name.
            var sortedDict = new System.Collections.Generic.SortedDictionary<string, KeywordSetGroupViewModel>();

            // pre-populate with taxonomy doc types
            foreach (var taxItem in taxonomy.DocumentTypes)
            {
                var docId = taxItem.DocumentTypeId;
                var docIdKey = docId.ToLowerInvariant();
                var displayName = taxItem.Name;
                // Taxonomy types are added first, so their names win over any placeholder name
                // made below for the same id.
                if (!sortedDict.ContainsKey(docIdKey))
                {
                    var item = new KeywordSetGroupViewModel
                    {
                        DocumentTypeId = docId,
                        DocumentDisplayName = displayName
                    };
                    sortedDict.Add(docIdKey, item);
                }
            }

            // add any doctypes that are missing from taxonomy
            foreach (var classification in classificationList)
            {
                var docId = classification.DocumentTypeId;
                var docIdKey = docId.ToLowerInvariant();

                // An id found only in the keyword data gets a placeholder name built from the
                // resource text and the id.
                if (!sortedDict.ContainsKey(docIdKey))
                {
                    var item = new KeywordSetGroupViewModel
                    {
                        DocumentTypeId = docId,
                        DocumentDisplayName = string.Format(Resources.KeywordEditorWindow_MissingFromTaxonomy, docId)
                    };
                    sortedDict.Add(docIdKey, item);
                }

                // A second classification entry with the same id appends its sets to the same
                // group rather than replacing them.
                var groupVm = sortedDict[docIdKey];
                var kwSetVMs = groupVm.KeywordSetList;

                var populateList = classification.Keywords.Select((item) =>
                {
                    var vm = new KeywordSetViewModel(item);
                    return vm;
                });

                foreach (var vm in populateList)
                {
                    // Each set gets a delete command bound to its own group before it is added.
                    groupVm.PopulateDeleteCommand(vm);
                    kwSetVMs.Add(vm);
                }
            }

            // Reorders by display name; the dictionary's key order only survives for equal names,
            // since OrderBy keeps their relative order.
            var finalSortedList = sortedDict.Select(kv => kv.Value)
                                    .OrderBy(v => v.DocumentDisplayName)
                                    .ToImmutableList();
            return finalSortedList;
        }

        /// <summary>
        /// Every group is asked, but only the group holding that exact instance removes it and
        /// becomes dirty.
        /// </summary>
        internal void RemoveKeywordSetByReference(KeywordSetViewModel keywordSet)
        {
            foreach (var group in EditorData)
            {
                group.DeleteKeywordSetByReference(keywordSet);
            }
        }

        internal bool IsDirty()
        {
            if (EditorData != null)
            {
                return EditorData.Any(group => group.IsDirty);
            }
            return false;
        }
    }
}
