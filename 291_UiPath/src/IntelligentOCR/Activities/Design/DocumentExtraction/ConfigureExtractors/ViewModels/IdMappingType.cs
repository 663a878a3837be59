namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels
{
    /// <summary>
    /// What a row of the extraction or expression configuration maps: a document type, a field, a
    /// table, or a table's rows expression.
    /// </summary>
    internal enum IdMappingType
    {
        DocumentType,
        Field,
        Table,
        Rows
    }
}
