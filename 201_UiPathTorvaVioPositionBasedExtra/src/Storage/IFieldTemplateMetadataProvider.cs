
/*
 * Per document type, reports signature and handwriting fields and supplies yes and no synonyms for
 * boolean fields.
 */
namespace UiPath.TorvaVio.PositionBasedExtraction.Storage
{
    internal interface IFieldTemplateMetadataProvider
    {
        bool IsSignatureField(string documentTypeId, string fieldId);
        bool IsHandwritingField(string documentTypeId, string fieldId);
        (string[] YesSynonyms, string[] NoSynonyms) GetSynonymsForBooleanFields(string documentTypeId);
    }
}
