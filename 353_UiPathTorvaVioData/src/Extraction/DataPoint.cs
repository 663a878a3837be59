/*
 * Immutable record of one extracted field: its identity, type, flags, source, version and
 * extracted values, each of which can nest further DataPoints as components. Every change goes
 * through a With, As or DeRotate method that builds a new instance by calling the constructor
 * again, so the constructor checks run again on each copy.
 */
using System.Collections.Immutable;
using System.Linq;

using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Extraction
{
    // An atom of TorvaVio's domain -- a singular extracted data point.
    // An extracted field will always have one of these attached to it.
    // A ColumnExtractionPoint will have several of these.
    //
    internal class DataPoint
    {
        public readonly string FieldId;
        public readonly string FieldName;
        public readonly FieldType FieldType;
        public readonly bool IsMissing;          // True for explicitly-specified missing extraction points.
        public readonly bool OperatorConfirmed;    // True for DPs specified by the operator.
        public readonly ResultsDataSource DataSource;
        public readonly ImmutableArray<ExtractedValue> Values;
        public readonly int DataVersion;
        public readonly TextType TextType;

        public DataPoint(string fieldId, string fieldName, FieldType fieldType, bool isMissing, bool operatorConfirmed, ResultsDataSource dataSource, ImmutableArray<ExtractedValue> values, int dataVersion = 0, TextType textType = default(TextType))
        {
            Check.NotEmpty(fieldId, nameof(fieldId));
            Check.NotEmpty(fieldName, nameof(fieldName));
            // A data point is missing exactly when it has no values, so a missing one with values,
            // or a present one with an empty array, fails here.
            Check.Condition(isMissing == values.IsEmpty, "Invalid isMissing flag");
            Check.Positive(dataVersion, nameof(dataVersion));

            FieldId = fieldId;
            FieldName = fieldName;
            FieldType = fieldType;
            IsMissing = isMissing;
            OperatorConfirmed = operatorConfirmed;
            DataSource = dataSource;
            Values = values;
            DataVersion = dataVersion;
            TextType = textType;
        }

        /// <summary>
        /// Copies everything but the version, which must pass the same constructor check.
        /// </summary>
        public DataPoint WithVersion(int version)
        {
            return new DataPoint(FieldId, FieldName, FieldType, IsMissing, OperatorConfirmed, DataSource, Values, version, TextType);
        }

        public DataPoint WithDataSource(ResultsDataSource source)
        {
            return new DataPoint(FieldId, FieldName, FieldType, IsMissing, OperatorConfirmed, source, Values, DataVersion, TextType);
        }

        /// <summary>
        /// IsMissing is carried over, so passing an empty array to a non-missing point, or values
        /// to a missing one, fails the constructor check.
        /// </summary>
        public DataPoint WithValues(ImmutableArray<ExtractedValue> values)
        {
            return new DataPoint(FieldId, FieldName, FieldType, IsMissing, OperatorConfirmed, DataSource, values, DataVersion, TextType);
        }

        /// <summary>
        /// Rotates back only the geometry on the given page: each value's reference and, through
        /// ExtractedValue components, every nested DataPoint, recursively; text, confidences and
        /// flags are copied unchanged.
        /// </summary>
        public DataPoint DeRotate(Rotation rotation, int pageToRotate, Box pageSize)
        {
            var newValues = Values
                .Select(v => new ExtractedValue(v.Value, v.UnformattedValue, v.Reference.DeRotate(rotation, pageToRotate, pageSize), v.DerivedFields,
              v.Components.Select(c => c.DeRotate(rotation, pageToRotate, pageSize)).ToImmutableArray(), v.Confidence, v.OperatorConfirmed, v.OcrConfidence, v.TextType))
                .ToImmutableArray();

            return new DataPoint(FieldId, FieldName, FieldType, IsMissing, OperatorConfirmed, DataSource, newValues, DataVersion, TextType);
        }

        /// <summary>
        /// Marks only this data point as operator confirmed; each ExtractedValue keeps its own
        /// OperatorConfirmed flag.
        /// </summary>
        public DataPoint AsConfirmed()
        {
            return new DataPoint(FieldId, FieldName, FieldType, IsMissing, true, DataSource, Values, DataVersion, TextType);
        }
    }
}
