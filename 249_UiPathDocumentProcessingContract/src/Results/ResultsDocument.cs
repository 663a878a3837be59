namespace UiPath.DocumentProcessing.Contracts.Results
{
    /// <summary>
    /// The extracted fields of a document, each identified by its FieldId.
    /// </summary>
    public class ResultsDocument
    {
        public ResultsDocumentBounds Bounds { get; set; }
        public int DataVersion { get; set; }
        public string DocumentCategory { get; set; }
        public string DocumentGroup { get; set; }
        public int DocumentTypeDataVersion { get; set; }
        public ResultsValue DocumentTypeField { get; set; }
        public string DocumentTypeId { get; set; }
        public string DocumentTypeName { get; set; }
        public ResultsDataSource DocumentTypeSource { get; set; }
        public ResultsDataPoint[] Fields { get; set; }
        public string Language { get; set; }
    }

    public class ResultsDocumentBounds
    {
        public ResultsDocumentBounds()
        {
        }

        /// <summary>
        /// The bounds of a whole document: every page from the first and all of its text.
        /// </summary>
        public ResultsDocumentBounds(int pageCount, int textLength)
            : this(0, pageCount, 0, textLength)
        {
        }

        public ResultsDocumentBounds(int startPage, int pageCount, int textStartIndex, int textLength)
        {
            StartPage = startPage;
            PageCount = pageCount;
            TextStartIndex = textStartIndex;
            TextLength = textLength;
        }

        public int StartPage { get; set; }
        public int PageCount { get; set; }
        public int TextStartIndex { get; set; }
        public int TextLength { get; set; }
    }
}
