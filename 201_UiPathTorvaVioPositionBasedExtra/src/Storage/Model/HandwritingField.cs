/*
 * Mutable settings entry that names one field by its id, settable after construction, with no
 * validation of the value.
 */
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.ImageProcessing;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Data.Utils;
using Newtonsoft.Json;

namespace UiPath.TorvaVio.PositionBasedExtraction.Storage.Model
{
    internal class HandwritingField
    {
        public string FieldId { get; set; }
    }
}
