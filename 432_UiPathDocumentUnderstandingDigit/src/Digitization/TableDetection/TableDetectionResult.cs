using System.Collections.Immutable;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.RawData;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.TableDetection
{
    /// <summary>
    /// Contains the result of a table detection task.
    /// </summary>
    internal class TableDetectionResult
    {
        /// <summary>
        /// Public mutable field; the array may be default or empty when no tables were found.
        /// </summary>
        public ImmutableArray<RawTable> Tables;

        public TableDetectionResult(ImmutableArray<RawTable> tables)
        {
            Tables = tables;
        }
    }
}
