/*
 * Produces unused-region tags for the editor from the unused ranges that the custom parser stored
 * on the document's parse data. For each requested snapshot range, it binary-searches the stored
 * ranges by start offset and walks forward, tagging every stored range that overlaps the request.
 * Without custom parse data, or with no stored ranges, it yields nothing.
 */
using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Taggers;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Classifiers
{
    public class CustomUnusedRegionTagger : TaggerBase<IUnusedRegionTag>
    {
        protected ICodeAnalysisService _codeAnalysisService { get; set; }

        public CustomUnusedRegionTagger(
            ICodeDocument document)
            : base("UnusedRegion", null, document, true)
        {
        }

        public override IEnumerable<TagSnapshotRange<IUnusedRegionTag>> GetTags(
            NormalizedTextSnapshotRangeCollection snapshotRanges,
            object parameter)
        {
            var parseData = Document.ParseData as CustomDotNetParseData;
            if (parseData != null)
            {
                if (parseData.UnusedRanges == null)
                {
                    yield break;
                }

                int count = parseData.UnusedRanges.Count;
                if (count > 0)
                {
                    foreach (var snapshotRange in snapshotRanges)
                    {
                        // A negative result is the bitwise complement of the insertion point, so
                        // ~index turns, say, -3 into 2.
                        int index = parseData.UnusedRanges.BinarySearch(new TextSnapshotOffset(snapshotRange.Snapshot, snapshotRange.StartOffset));
                        if (index < 0)
                        {
                            index = ~index;
                        }

                        // Ranges that neither overlap nor start at or past the requested end are
                        // skipped. The walk ends at the first range beginning at or after that
                        // end, since the ranges that follow it start later still.
                        while (index < count)
                        {
                            var unusedRange = parseData.UnusedRanges[index];

                            if (snapshotRange.OverlapsWith(unusedRange))
                            {
                                yield return new TagSnapshotRange<IUnusedRegionTag>(unusedRange, new UnusedRegionTag());
                            }
                            else if (unusedRange.StartOffset >= snapshotRange.EndOffset)
                            {
                                break;
                            }

                            index++;
                        }
                    }
                }
            }
        }
    }
}
