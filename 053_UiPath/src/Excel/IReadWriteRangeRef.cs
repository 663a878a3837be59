namespace UiPath.Excel
{
    /// <summary>
    /// A range that can be written as well as read (a sheet, a table, a named range or the current
    /// row of a loop).
    /// </summary>
    public interface IReadWriteRangeRef : IReadRangeRef
    {
    }

    /// <summary>
    /// A range whose bounds are fixed (an address, a table or a row), unlike a whole sheet, whose
    /// used area changes as it is written.
    /// </summary>
    public interface IWellDefinedReadRangeRef : IReadRangeRef
    {
    }

    public interface IWellDefinedReadWriteRangeRef : IWellDefinedReadRangeRef, IReadWriteRangeRef
    {
    }

    /// <summary>
    /// A cell that can be written as well as read.
    /// </summary>
    public interface IReadWriteCellRef : IReadCellRef
    {
    }
}
