namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction
{
    /// <summary>What a row of the extraction and regex configuration windows maps to.</summary>
    internal enum IdMappingType
    {
        DocumentType,
        Field,
        FieldId,
        Table,
        Rows
    }
}
