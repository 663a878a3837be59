using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.BusinessRules;

namespace UiPath.DocumentProcessing.Contracts.Results
{
    /// <summary>
    /// The data extracted from one document.
    /// </summary>
    public class ExtractionResult
    {
        /// <summary>
        /// The JSON form in which it is stored and handed between processes.
        /// </summary>
        public string Serialize() => JsonConvert.SerializeObject(this);

        public static ExtractionResult Deserialize(string json) => JsonConvert.DeserializeObject<ExtractionResult>(json);

        public string DocumentId { get; set; }
        public int ResultsVersion { get; set; }
        public ResultsDocument ResultsDocument { get; set; }
        public ExtractorPayload[] ExtractorPayloads { get; set; }

        public string GetDocumentType()
        {
            return ResultsDocument?.DocumentTypeId;
        }

        /// <summary>
        /// The top-level data points that match the predicate.
        /// </summary>
        public IEnumerable<ResultsDataPoint> GetFields(Func<ResultsDataPoint, bool> predicate)
        {
            return (ResultsDocument?.Fields ?? new ResultsDataPoint[] { }).Where(predicate);
        }

        /// <summary>
        /// The values of the top-level field with the given id (none when it is missing), each with its derived value.
        /// </summary>
        public FieldValue[] GetSimpleFieldValues(string fieldId)
        {
            var dataPoint = GetFields(dp => dp.FieldId == fieldId).FirstOrDefault();
            return (dataPoint?.Values ?? new ResultsValue[] { }).Select(v => new FieldValue(v.Value, v.DerivedValue)).ToArray();
        }

        /// <summary>
        /// The cells of each body row of the given value of a table field: a table value holds a header and a body data
        /// point, the body's values are the rows and each row's components are its cells.
        /// </summary>
        public TableFieldValue[][] GetTableFieldValue(string fieldId, int valueIdx)
        {
            var table = GetFields(dp => dp.FieldId == fieldId).First();
            var body = table.Values[valueIdx].Components[1];
            return body.Values
                .Select(row => row.Components
                    .Select(cell => cell.Values.Length == 0
                        ? new TableFieldValue(cell.FieldId, null, null)
                        : new TableFieldValue(cell.FieldId, cell.Values[0].Value, cell.Values[0].DerivedValue))
                    .ToArray())
                .ToArray();
        }
    }
}
