/*
 * Looks up a data point in a results document by its field identifier.
 */
using UiPath.DocumentProcessing.Contracts.Results;

using System.Linq;

namespace UiPath.DocumentProcessing.Contracts.Extensions
{
    internal static class ResultsDocumentExtensions
    {
        internal static ResultsDataPoint GetFieldByIdOrDefault(this ResultsDocument resultsDocument, string fieldId)
        {
            // Duplicate ids yield the first match by exact, case-sensitive comparison; no match
            // yields the type's default value.
            return resultsDocument.Fields.FirstOrDefault(field => field.FieldId == fieldId);
        }
    }
}
