using System.Collections.Generic;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.DocumentProcessing.Contracts.Results
{
    /// <summary>
    /// One value of a data point: its text, where it stands in the document, its derived parts and its components.
    /// </summary>
    public class ResultsValue
    {
        public ResultsValue()
        {
        }

        /// <summary>
        /// A value with no components or derived fields, such as a generated header cell or a
        /// document type; the second confidence is the OCR one (-1 when there is none).
        /// </summary>
        public ResultsValue(string value, ResultsContentReference reference, float confidence, float confidenceNormalized)
            : this(value, value, new ResultsDataPoint[0], reference, new ResultsDerivedField[0], confidence, confidenceNormalized, false)
        {
        }

        public ResultsValue(string value, string unformattedValue, ResultsDataPoint[] components, ResultsContentReference reference, ResultsDerivedField[] derivedFields, float confidence, float ocrConfidence, bool operatorConfirmed)
        {
            Value = value;
            UnformattedValue = unformattedValue;
            Components = components;
            Reference = reference;
            DerivedFields = derivedFields;
            Confidence = confidence;
            OcrConfidence = ocrConfidence;
            OperatorConfirmed = operatorConfirmed;
        }

        public string Value { get; set; }
        public string UnformattedValue { get; set; }
        public ResultsDataPoint[] Components { get; set; }
        public ResultsContentReference Reference { get; set; }
        public ResultsDerivedField[] DerivedFields { get; set; }
        public float Confidence { get; set; }
        public float OcrConfidence { get; set; }
        public bool OperatorConfirmed { get; set; }
        public TextType TextType { get; set; }

        /// <summary>
        /// The derived field named "Value" (a number's parsed value), or null.
        /// </summary>
        public string DerivedValue => DerivedFields?.FirstOrDefault(f => f.FieldId == "Value")?.Value;

        /// <summary>
        /// The one value of a table field: its components are the header ("&lt;field&gt;.Header", one value whose
        /// components are the header cells) and the body ("&lt;field&gt;.Body", a value per row whose components are
        /// the row's cells). The table, its header and its rows take the derived fields' confidence as their
        /// confidence, with the given OCR confidence.
        /// </summary>
        public static ResultsValue CreateTableValue(Field field, IReadOnlyList<ResultsDataPoint> headerCells, ResultsDataPoint[][] bodyCells, float ocrConfidence, float derivedFieldsConfidence)
        {
            ResultsValue Row(ResultsDataPoint[] cells) => new ResultsValue(string.Empty, string.Empty, cells,
                new ResultsContentReference(0, 0, new ResultsValueTokens[0]), new ResultsDerivedField[0], derivedFieldsConfidence, ocrConfidence, false);

            var header = new ResultsDataPoint(field.FieldId + ".Header", "Header", FieldType.TableRow, new[] { Row(headerCells.ToArray()) });
            var body = new ResultsDataPoint(field.FieldId + ".Body", "Body", FieldType.TableRow, bodyCells.Select(Row).ToArray());
            return Row(new[] { header, body });
        }
    }

    public class ResultsContentReference
    {
        public ResultsContentReference()
        {
        }

        public ResultsContentReference(int textStartIndex, int textLength, ResultsValueTokens[] tokens)
        {
            TextStartIndex = textStartIndex;
            TextLength = textLength;
            Tokens = tokens;
        }

        public int TextStartIndex { get; set; }
        public int TextLength { get; set; }
        public ResultsValueTokens[] Tokens { get; set; }
    }

    public class ResultsValueTokens
    {
        public ResultsValueTokens()
        {
        }

        public ResultsValueTokens(int textStartIndex, int textLength, int page, float pageWidth, float pageHeight, Box[] boxes)
        {
            TextStartIndex = textStartIndex;
            TextLength = textLength;
            Page = page;
            PageWidth = pageWidth;
            PageHeight = pageHeight;
            Boxes = boxes;
        }

        public int TextStartIndex { get; set; }
        public int TextLength { get; set; }
        public int Page { get; set; }
        public float PageWidth { get; set; }
        public float PageHeight { get; set; }
        public Box[] Boxes { get; set; }
    }

    public class ResultsDerivedField
    {
        public ResultsDerivedField()
        {
        }

        public ResultsDerivedField(string fieldId, string value)
        {
            FieldId = fieldId;
            Value = value;
        }

        public string FieldId { get; set; }
        public string Value { get; set; }
    }
}
