/*
 * Maps a table name to a RangeValue built from that table's metadata for reading, and writes data
 * into the named table on assignment.
 */
using System;

namespace UiPath.Excel
{
    internal class TableIndexer : WorkbookQuickHandlePart, ITableIndexer
    {
        internal TableIndexer(IQuickHandleParent parent)
            : base(parent)
        {
        }

        public RangeValue this[string tableName]
        {
            get
            {
                if (string.IsNullOrEmpty(tableName))
                {
                    throw new ArgumentNullException(nameof(tableName));
                }

                // Metadata is fetched on every access, so the address and columns reflect the
                // table as it is now.
                var tableMeta = this.MetadataOps.GetTableMetadata(tableName);
                return new RangeValue(this.Parent, tableMeta);
            }

            set
            {
                if (string.IsNullOrEmpty(tableName))
                {
                    throw new ArgumentNullException(nameof(tableName));
                }

                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                if (value.InnerValue == null && !value.IsAttachedToExcel())
                {
                    throw new ArgumentException(nameof(value));
                }

                var tableMeta = this.MetadataOps.GetTableMetadata(tableName);
                // The copy takes the table's own address and worksheet from the metadata, so the
                // caller supplies only the name and the data.
                var output = new RangeValue(value, this.Parent, tableMeta);
                output.Persist();
            }
        }
    }
}
