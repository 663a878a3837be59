/*
 * Hard-casts a read cell reference to IInternalCellRef; other implementations throw
 * InvalidCastException.
 */
namespace UiPath.Excel
{
    internal static class CellRefExtensions
    {
        internal static IInternalCellRef AsInternal(this IReadCellRef instance)
        {
            return (IInternalCellRef)instance;
        }
    }
}
