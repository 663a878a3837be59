/*
 * Holds per-document-type extraction settings: signature fields, handwriting fields and the words
 * accepted as yes or no. Instances are never modified; each With method returns a new object that
 * carries the other values over by reference, without copying the arrays.
 */
using System;

namespace UiPath.TorvaVio.PositionBasedExtraction.Storage.Model
{
    internal class DocTypeSettings
    {
        public DocTypeSettings(string documentTypeId, SignatureField[] signatureFields, HandwritingField[] handwritingFields, string[] booleanSynonymsForYes, string[] booleanSynonymsForNo)
        {
            DocumentTypeId = documentTypeId;
            SignatureFields = signatureFields;
            HandwritingFields = handwritingFields;
            // Null synonym lists become empty arrays, so readers can iterate them without a null
            // check; the two field arrays get no such default.
            BooleanSynonymsForYes = booleanSynonymsForYes ?? Array.Empty<string>();
            BooleanSynonymsForNo = booleanSynonymsForNo ?? Array.Empty<string>();
        }

        public string DocumentTypeId { get; }
        public SignatureField[] SignatureFields { get; }
        public HandwritingField[] HandwritingFields { get; }
        public string[] BooleanSynonymsForYes { get; }
        public string[] BooleanSynonymsForNo { get; }

        /// <summary>
        /// Starting value for a type with no settings yet; every list is empty.
        /// </summary>
        public static DocTypeSettings Empty(string documentTypeId) => 
            new DocTypeSettings(documentTypeId, Array.Empty<SignatureField>(), Array.Empty<HandwritingField>(), Array.Empty<string>(), Array.Empty<string>());

        public DocTypeSettings WithSignatureFields(SignatureField[] signatureFields) =>
            new DocTypeSettings(DocumentTypeId, signatureFields, HandwritingFields, BooleanSynonymsForYes, BooleanSynonymsForNo);
        
        public DocTypeSettings WithHandwritingFields(HandwritingField[] handwritingFields) =>
            new DocTypeSettings(DocumentTypeId, SignatureFields, handwritingFields, BooleanSynonymsForYes, BooleanSynonymsForNo);
        
        /// <summary>
        /// true replaces the yes list and false the no list, the other staying unchanged; e.g.
        /// WithBooleanSynonyms(false, ["nein"]) keeps yes and sets no to ["nein"]. Passing null
        /// clears the chosen list to empty.
        /// </summary>
        public DocTypeSettings WithBooleanSynonyms(bool valueToDefineSynonymsFor, string[] synonyms)
        {
            string[] booleanSynonymsForYes = valueToDefineSynonymsFor ? synonyms : BooleanSynonymsForYes;
            string[] booleanSynonymsForNo = !valueToDefineSynonymsFor ? synonyms : BooleanSynonymsForNo;
            return new DocTypeSettings(DocumentTypeId, SignatureFields, HandwritingFields, booleanSynonymsForYes, booleanSynonymsForNo);
        }
    }
}
