/*
 * Holds the outcome of table processing: a list of processed tables, each a set of row and column
 * positions with a confidence and a rotation. ProcessedTable instances come only from Create,
 * which shifts positions by the given offsets, or from the shared Empty value.
 */
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.TableProcessing
{
    internal class TableProcessingResult
    {
        public readonly ImmutableArray<ProcessedTable> Tables;

        public TableProcessingResult(ImmutableArray<ProcessedTable> tables)
        {
            this.Tables = tables;
        }

        public static readonly TableProcessingResult Empty = new TableProcessingResult(ImmutableArray<ProcessedTable>.Empty);
    }

    internal sealed class ProcessedTable
    {
        /// <summary>
        /// Has zero lines and zero confidence; TableProcessor's size check drops it from results.
        /// </summary>
        public static readonly ProcessedTable Empty = new ProcessedTable(
            ImmutableArray<int>.Empty, 
            ImmutableArray<int>.Empty, 
            0.0f, 
            Rotation.Rotation000);

        public readonly ImmutableArray<int> Columns;

        public readonly float Confidence;

        public readonly Rotation Rotation;

        public readonly ImmutableArray<int> Rows;

        private ProcessedTable(ImmutableArray<int> rows, ImmutableArray<int> columns, float confidence, Rotation rotation)
        {
            // Confidence must lie between 0 and 1 inclusive; Check.Condition receives a message
            // naming the bad value.
            Check.Condition(confidence >= 0 && confidence <= 1, $"Invalid value for table confidence {confidence}");

            Rows = rows;
            Columns = columns;
            Confidence = confidence;
            Rotation = rotation;
        }

        public static ProcessedTable Create(ImmutableArray<int> rows, ImmutableArray<int> columns, float confidence, Rotation rotation, int horizontalOffset = 0, int verticalOffset = 0)
        {
            // Rows move by the vertical offset and columns by the horizontal one: row 10 with
            // verticalOffset 200 becomes 210.
            var offsettedRows = ImmutableArray.CreateRange(rows, r => r + verticalOffset);
            var offsettedColumns = ImmutableArray.CreateRange(columns, c => c + horizontalOffset);
            return new ProcessedTable(offsettedRows, offsettedColumns, confidence, rotation);
        }
    }
}
