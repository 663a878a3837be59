/*
 * Finds tables whose columns are mapped by two or more extractors. For each such table it collects
 * a "DocumentTypeName/TableDisplayName" label, and it returns whether any was found.
 */
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels.ModelConversion
{
    internal class ExtractorConfigurationValidator
    {
        public static bool HasComponentMerge(
            ImmutableArray<FieldMappingsRowViewModel> fieldMappingRows,
            ImmutableArray<string> extractorIds, out ImmutableArray<string> fieldsWithComponentMerge)
        {
            Check.NotNull(fieldMappingRows, nameof(fieldMappingRows));
            Check.NotNull(extractorIds, nameof(extractorIds));

            var componentMergeFields = ImmutableArray.CreateBuilder<string>();
            var hasComponentMerge = false;

            // Only table rows are checked, and HasAnyMappedChildren looks at their direct
            // children, which are the columns.
            foreach (FieldMappingsRowViewModel row in fieldMappingRows.Where(row => row.IsTableMapping))
            {
                int numberOfMatchedExtractors = 0;
                foreach (string extractorId in extractorIds)
                {
                    if (row.HasAnyMappedChildren(extractorId))
                    {
                        numberOfMatchedExtractors++;
                    }

                    // Stops at the second matching extractor, so each table is listed once.
                    // Example: with e1, e2 and e3, where e1 and e3 map columns, the table is added
                    // when e3 is reached.
                    if (numberOfMatchedExtractors == 2)
                    {
                        hasComponentMerge = true;
                        componentMergeFields.Add(row.DocumentType.Name + "/" + row.DisplayName);
                        break;
                    }
                }
            }

            fieldsWithComponentMerge = componentMergeFields.ToImmutable();
            return hasComponentMerge;
        }
    }
}
