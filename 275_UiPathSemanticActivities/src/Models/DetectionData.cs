/*
 * Base detection data with no tabular content. It reports single-row mode and a row count of zero,
 * and its row accessors throw NotSupportedException. All members except the ranged GetRows are
 * virtual.
 */
namespace UiPath.Semantic.Activities.Models;

internal class DetectionData : IDetectionData
{
    public virtual bool IsSingleRow()
    {
        return true;
    }

    public virtual SchemaElement[] GetRow(int rowNumber)
    {
        throw new NotSupportedException();
    }

    public virtual IEnumerable<SchemaElement[]> GetRows()
    {
        throw new NotSupportedException();
    }

    public IEnumerable<SchemaElement[]> GetRows(int startIdx, int length)
    {
        throw new NotSupportedException();
    }

    public virtual int GetRowCount() => 0;
}
