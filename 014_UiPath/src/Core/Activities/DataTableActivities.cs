using System;
using System.Activities;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;

namespace UiPath.Core.Activities
{
    /// <summary>Adds a column to a data table: the given column, else a new one of type T built from the options.</summary>
    public class AddDataColumn<T> : CodeActivity
    {
        [RequiredArgument]
        [Category("Input")]
        public InArgument<DataTable> DataTable { get; set; }

        [Category("Input")]
        public InArgument<DataColumn> Column { get; set; }

        [Category("Input")]
        public InArgument<string> ColumnName { get; set; }

        [Category("Options")]
        public bool AllowDBNull { get; set; } = true;

        [Category("Options")]
        public bool AutoIncrement { get; set; }

        [Category("Options")]
        public InArgument<T> DefaultValue { get; set; }

        [Category("Options")]
        public InArgument<int> MaxLength { get; set; } = new InArgument<int>(-1);

        [Category("Options")]
        public bool Unique { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            var table = DataTable.Get(context);
            var column = Column.Get(context);
            if (column == null)
            {
                column = new DataColumn(ColumnName.Get(context), typeof(T))
                {
                    AllowDBNull = AllowDBNull,
                    AutoIncrement = AutoIncrement,
                    Unique = Unique
                };
                if (DefaultValue.Expression != null)
                {
                    column.DefaultValue = DefaultValue.Get(context);
                }
                if (typeof(T) == typeof(string))
                {
                    column.MaxLength = MaxLength.Get(context);
                }
            }
            table.Columns.Add(column);
        }
    }

    /// <summary>Adds a row to a data table: the given row, else one made of the array's values in column order.</summary>
    public class AddDataRow : CodeActivity
    {
        [RequiredArgument]
        [Category("Input")]
        public InArgument<DataTable> DataTable { get; set; }

        [Category("Input")]
        public InArgument<DataRow> DataRow { get; set; }

        [Category("Input")]
        public InArgument<object[]> ArrayRow { get; set; }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            if ((DataRow == null || DataRow.Expression == null) == (ArrayRow == null || ArrayRow.Expression == null))
            {
                metadata.AddValidationError("Exactly one of DataRow and ArrayRow must be set.");
            }
        }

        protected override void Execute(CodeActivityContext context)
        {
            var table = DataTable.Get(context);
            var row = DataRow.Get(context);
            if (row != null)
            {
                table.Rows.Add(row.ItemArray);
            }
            else
            {
                table.Rows.Add(ArrayRow.Get(context));
            }
        }
    }

    /// <summary>Removes every row of a data table; the columns stay.</summary>
    public class ClearDataTable : CodeActivity
    {
        [RequiredArgument]
        [Category("Input")]
        public InArgument<DataTable> DataTable { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            DataTable.Get(context).Clear();
        }
    }

    /// <summary>
    /// Builds a data table from its description: TableInfo holds the table's XML schema and rows (as the table's own
    /// XML writer writes them, with the schema).
    /// </summary>
    public class BuildDataTable : CodeActivity
    {
        [Browsable(false)]
        public string TableInfo { get; set; }

        [Category("Output")]
        public OutArgument<DataTable> DataTable { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            var table = new DataTable();
            if (!string.IsNullOrWhiteSpace(TableInfo))
            {
                using (var reader = new StringReader(TableInfo))
                {
                    table.ReadXml(reader);
                }
            }
            DataTable.Set(context, table);
        }
    }

    /// <summary>
    /// Generates a data table from text: lines split by the new-line separator, columns by any of the column
    /// separators; the first line names the columns when UseColumnHeader is set.
    /// </summary>
    public class GenerateDataTable : CodeActivity<DataTable>
    {
        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> Input { get; set; }

        [Category("Options")]
        public InArgument<string> ColumnSeparators { get; set; } = new InArgument<string>(",");

        [Category("Options")]
        public InArgument<string> NewLineSeparator { get; set; }

        [Category("Options")]
        public bool UseColumnHeader { get; set; }

        protected override DataTable Execute(CodeActivityContext context)
        {
            return Generate(Input.Get(context), ColumnSeparators.Get(context), NewLineSeparator.Get(context), UseColumnHeader);
        }

        public static DataTable Generate(string input, string columnSeparators, string newLineSeparator, bool useColumnHeader)
        {
            var lineSeparators = string.IsNullOrEmpty(newLineSeparator) ? new[] { "\r\n", "\n" } : new[] { newLineSeparator };
            var columnSeparatorChars = string.IsNullOrEmpty(columnSeparators) ? new[] { ',' } : columnSeparators.ToCharArray();
            var lines = (input ?? string.Empty).Split(lineSeparators, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Split(columnSeparatorChars)).ToList();
            var table = new DataTable();
            var columnCount = lines.Count == 0 ? 0 : lines.Max(cells => cells.Length);
            for (var i = 0; i < columnCount; i++)
            {
                var name = useColumnHeader && i < lines[0].Length && lines[0][i].Trim().Length > 0 ? lines[0][i].Trim() : "Column" + (i + 1);
                table.Columns.Add(name, typeof(string));
            }
            foreach (var cells in lines.Skip(useColumnHeader ? 1 : 0))
            {
                table.Rows.Add(cells.Select(cell => (object)cell.Trim()).ToArray());
            }
            return table;
        }
    }
}
