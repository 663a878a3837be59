/*
 * Mutable settings entry that names one field by its id.
 */
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Storage.Model
{
    internal class SignatureField
    {
        public string FieldId { get; set; }
    }
}
