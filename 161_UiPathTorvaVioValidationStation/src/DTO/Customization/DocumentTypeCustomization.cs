/*
 * Holds customization for one document type: a required type id and optional field customizations,
 * copied into an array.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.TorvaVio.ValidationStation.DTO.Customization
{
    internal class DocumentTypeCustomization
    {
        public DocumentTypeCustomization(string documentTypeId, IEnumerable<FieldCustomization> fieldCustomizations = null)
        {
            Utils.Check.NotEmpty(documentTypeId, nameof(documentTypeId));

            DocumentTypeId = documentTypeId;
            // Null input leaves the property null, not empty; otherwise ToArray takes a snapshot
            // of the sequence.
            FieldCustomizations = fieldCustomizations?.ToArray();
        }

        public string DocumentTypeId { get; }
        public FieldCustomization[] FieldCustomizations { get; }
    }
}
