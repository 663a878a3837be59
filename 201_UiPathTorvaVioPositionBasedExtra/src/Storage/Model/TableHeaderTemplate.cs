/*
 * One column header of a table template: the column's field id, which must be non-empty, and its
 * box, which unlike cell and token boxes is not checked for emptiness.
 */
using System.Diagnostics;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Storage.Model
{
    [DebuggerDisplay("{FieldId} {Box}")]
    internal class TableHeaderTemplate
    {
        public string FieldId { get; }
        public Box Box { get; }

        public TableHeaderTemplate(string fieldId, Box box)
        {
            Check.NotEmpty(fieldId, nameof(fieldId));
            FieldId = fieldId;
            Box = box;
        }
    }
}
