using UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.DocumentProcessing.Contracts.Results
{
    /// <summary>
    /// One extracted field of a results document.
    /// </summary>
    public class ResultsDataPoint
    {
        public ResultsDataPoint()
        {
        }

        /// <summary>
        /// A data point of a field that no value was found for.
        /// </summary>
        public ResultsDataPoint(string fieldId, string fieldName, FieldType fieldType)
            : this(fieldId, fieldName, fieldType, ResultsDataSource.Missing, new ResultsValue[0], 0)
        {
        }

        /// <summary>
        /// A data point with values found automatically.
        /// </summary>
        public ResultsDataPoint(string fieldId, string fieldName, FieldType fieldType, ResultsValue[] values)
            : this(fieldId, fieldName, fieldType, ResultsDataSource.Automatic, values, 0)
        {
        }

        public ResultsDataPoint(string fieldId, string fieldName, FieldType fieldType, ResultsDataSource dataSource, ResultsValue[] values, int dataVersion)
        {
            FieldId = fieldId;
            FieldName = fieldName;
            FieldType = fieldType;
            DataSource = dataSource;
            Values = values;
            DataVersion = dataVersion;
        }

        public string FieldId { get; set; }
        public string FieldName { get; set; }
        public FieldType FieldType { get; set; }
        public ResultsDataSource DataSource { get; set; }
        public ResultsValue[] Values { get; set; }
        public int DataVersion { get; set; }
        public bool OperatorConfirmed { get; set; }

        /// <summary>
        /// A field marked as missing from the document.
        /// </summary>
        public bool IsMissing => DataSource == ResultsDataSource.Missing;
    }
}
