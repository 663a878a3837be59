/*
 * Pairs a column field with its parent table field so the two travel together; the constructor
 * rejects null for either, while the public setters allow later replacement.
 */
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services.ImportExport
{
    internal class ColumnFieldInfo
    {
        public ColumnFieldInfo(Field parent, Field column)
        {
            Check.NotNull(parent, nameof(parent));
            Check.NotNull(column, nameof(column));

            ParentTable = parent;
            Column = column;
        }

        public Field Column { get; set; }
        public Field ParentTable { get; set; }
    }
}
