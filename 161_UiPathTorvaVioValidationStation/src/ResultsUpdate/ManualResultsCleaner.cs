/*
 * Produces extraction results in which the data points and values it is given are marked
 * confirmed, and values with leading or trailing whitespace are trimmed. References to trimmed
 * values are shifted to cover only the remaining text. Clean(ExtractedData) rebuilds the
 * LogicalDocument through DataPointsCrawler, handing it one function for data points and one for
 * values, for both the fields and the document-type field. When resetVersion is true, the results,
 * document and data point versions return to DefaultVersion and sources become manual.
 */
using System;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.TorvaVio.Data.Extraction;

namespace UiPath.TorvaVio.ValidationStation.ResultsUpdate
{
    internal static class ManualResultsCleaner
    {
        public const int DefaultVersion = 1;
        public const ResultsDataSource DefaultSource = ResultsDataSource.Manual;

        public static ExtractedData Clean(ExtractedData result, bool resetVersion)
        {
            if (result == null)
            {
                return null;
            }

            var resultCleaned = Clean(result.LogicalDocument, resetVersion);
            var newResult = result.WithLogicalDocument(resultCleaned);

            if (resetVersion)
            {
                // The results' own version is reset here, in addition to the document and data
                // point versions reset inside the LogicalDocument overload.
                newResult = newResult.WithVersion(DefaultVersion);
            }

            return newResult;
        }

        private static LogicalDocument Clean(LogicalDocument logicalDocument, bool resetVersion)
        {
            if (logicalDocument == null)
            {
                return null;
            }

            var fields = DataPointsCrawler.ChangeDataPoints(
                            logicalDocument.Fields,
                            dp => Clean(dp, resetVersion),
                            Clean);
            var documentTypeField = DataPointsCrawler.ChangeExtractedValue(
                                        logicalDocument.DocumentTypeField,
                                        dp => Clean(dp, resetVersion),
                                        Clean);

            // Without a reset, the document-type source and both versions are carried over
            // unchanged.
            ResultsDataSource source = resetVersion ? ResultsDataSource.Manual : logicalDocument.DocumentTypeSource;
            int docTypeDataVersion = resetVersion ? DefaultVersion : logicalDocument.DocumentTypeDataVersion;
            int dataVersion = resetVersion ? DefaultVersion : logicalDocument.DataVersion;

            var newDocument = new LogicalDocument(logicalDocument.DocumentTypeId,
                                                  logicalDocument.DocumentTypeName,
                                                  logicalDocument.DocumentCategory,
                                                  logicalDocument.DocumentGroup,
                                                  documentTypeField,
                                                  source,
                                                  docTypeDataVersion,
                                                  fields,
                                                  dataVersion,
                                                  logicalDocument.Bounds,
                                                  logicalDocument.Language);
            return newDocument;
        }

        /// <summary>
        /// The data point is confirmed in both cases; only with a reset do its source and version
        /// change.
        /// </summary>
        private static DataPoint Clean(DataPoint dataPoint, bool resetVersion)
        {
            var confirmedDataPoint = dataPoint.AsConfirmed();
            if (!resetVersion)
            {
                return confirmedDataPoint;
            }

            // Data points that combined automatic and manual input keep that source, and every
            // other source, including a purely automatic one, becomes Manual.
            var source = dataPoint.DataSource == ResultsDataSource.AutomaticAndManual ? ResultsDataSource.AutomaticAndManual : ResultsDataSource.Manual;
            return confirmedDataPoint.WithDataSource(source)
                                     .WithVersion(DefaultVersion);
        }

        /// <summary>
        /// Confirmation applies to every value, while trimming and the reference shift happen only
        /// when TryClean changed the text; a null reference stays null.
        /// </summary>
        private static ExtractedValue Clean(ExtractedValue value)
        {
            var confirmedValue = value.AsConfirmed();
            if (TryClean(value.Value, out var cleanedValue))
            {
                if (value.Reference == null)
                {
                    return confirmedValue.WithValue(cleanedValue);
                }

                var adjustedReference = AdjustToNewValue(value.Reference, value.Value, cleanedValue);
                return confirmedValue.WithValue(cleanedValue).WithReference(adjustedReference);
            }

            return confirmedValue;
        }

        /// <summary>
        /// Returns true only when trimming changed a non-empty string, and otherwise newValue
        /// equals the input. A value made only of spaces trims to "" and returns true.
        /// </summary>
        private static bool TryClean(string value, out string newValue)
        {
            newValue = value;
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            var trimmedValue = value.Trim();
            if (trimmedValue == value)
            {
                return false;
            }

            newValue = trimmedValue;
            return true;
        }

        private static ContentReference AdjustToNewValue(ContentReference reference, string oldValue, string newValue)
        {
            // A reference with zero start and zero length is returned unchanged.
            if (reference.TextStartIndex == 0 && reference.TextLength == 0)
            {
                return reference;
            }

            // The trimmed text is a substring of the old value, so IndexOf finds its offset. For
            // example, an old value "  abc " at start 10 with length 6 gives offset 2, so the new
            // start is 12 and the length 3. An all-space value trims to "", which gives offset 0
            // and length 0.
            var adjustedStartIndex = reference.TextStartIndex + oldValue.IndexOf(newValue, StringComparison.OrdinalIgnoreCase);
            var adjustedLength = newValue.Length;
            return reference.WithIndex(adjustedStartIndex, adjustedLength);
        }
    }
}
