using System;
using System.ComponentModel;

namespace UiPath.Excel
{
    /// <summary>
    /// The value of one cell. A value made from a plain object stands alone; one made for a cell of
    /// an open workbook reads the cell when first asked and writes through to it.
    /// </summary>
    [TypeConverter(typeof(ExcelValueTypeConverter))]
    public class ExcelValue : IReadWriteCellRef, IInternalCellRef
    {
        private readonly CellAddress? _cell;
        private object _originalValue;
        private string _originalDisplayValue;
        private bool _loaded;

        /// <summary>
        /// A value that belongs to no cell; another ExcelValue is copied.
        /// </summary>
        public ExcelValue(object value)
        {
            _originalValue = value is ExcelValue excelValue ? excelValue.OriginalValue : value;
            _originalDisplayValue = _originalValue?.ToString();
            _loaded = true;
        }

        /// <summary>
        /// A cell of an open workbook whose value is already read.
        /// </summary>
        internal ExcelValue(object value, string displayValue, IQuickHandleParent parent, CellAddress cell)
        {
            _originalValue = value;
            _originalDisplayValue = displayValue;
            _loaded = true;
            Parent = parent;
            _cell = cell;
        }

        /// <summary>
        /// A cell of an open workbook, read when its value is first asked for.
        /// </summary>
        internal ExcelValue(IQuickHandleParent parent, CellAddress cell)
        {
            Parent = parent;
            _cell = cell;
        }

        public IQuickHandleParent Parent { get; }

        public string Address => _cell?.Address;

        public string Worksheet => _cell?.Worksheet;

        public object OriginalValue
        {
            get
            {
                Load();
                return _originalValue;
            }
        }

        /// <summary>
        /// The cell's text as Excel shows it.
        /// </summary>
        public object OriginalDisplayValue
        {
            get
            {
                Load();
                return _originalDisplayValue;
            }
        }

        public string StringValue => OriginalValue?.ToString();

        /// <summary>
        /// The cell's formula without its leading "="; null for a value that belongs to no cell.
        /// </summary>
        public string Formula => IsAttachedToExcel() ? Parent.GetWorkbook().ReadCellFormula(FullAddress) : null;

        public bool IsAttachedToExcel() => Parent != null && _cell != null;

        private string FullAddress => string.IsNullOrEmpty(Worksheet) ? Address : Worksheet + "!" + Address;

        /// <summary>
        /// Replaces the value and, for a cell of an open workbook, writes it to the cell.
        /// </summary>
        internal void SetOriginalValueAndPersist(object value)
        {
            var newValue = value is ExcelValue excelValue ? excelValue.OriginalValue : value;
            if (IsAttachedToExcel())
            {
                var text = ConvertToExcelType(newValue)?.ToString();
                Parent.GetWorkbook().MetadataOperations.WriteCellWithOffset(Worksheet, Address, text, 0, true);
            }

            _originalValue = newValue;
            _originalDisplayValue = newValue?.ToString();
            _loaded = true;
        }

        /// <summary>
        /// The value as Excel keeps it: dates and times become Excel's serial day numbers, other
        /// values stay as they are.
        /// </summary>
        internal object GetOriginalValueInExcelType() => ConvertToExcelType(OriginalValue);

        private static object ConvertToExcelType(object value)
        {
            switch (value)
            {
                case DateTime dateTime:
                    return dateTime.ToOADate();
                case TimeSpan timeSpan:
                    return timeSpan.TotalDays;
                default:
                    return value;
            }
        }

        private void Load()
        {
            if (_loaded)
            {
                return;
            }

            var cell = Parent.GetWorkbook().MetadataOperations.ReadCellWithMetadata<object>(FullAddress, 0, 0);
            _originalValue = cell.Value;
            _originalDisplayValue = cell.DisplayValue;
            _loaded = true;
        }

        public override string ToString() => StringValue;

        public static implicit operator ExcelValue(string value) => new ExcelValue(value);

        public static explicit operator string(ExcelValue value) => value?.StringValue;
    }
}
