/*
 * An immutable pairing of a typed cell value, its displayed text and the metadata of the range it
 * came from.
 */
namespace UiPath.Excel
{
    public struct CellValue<T>
    {
        public CellValue(T value, string displayValue, ExcelMetadata metadata)
        {
            this.Value = value;
            this.DisplayValue = displayValue;
            this.Metadata = metadata;
        }

        public T Value { get; }

        public string DisplayValue { get; }

        public ExcelMetadata Metadata { get; }
    }
}
