/*
 * Describes one table with its taxonomy column count, extracted row count and whether it has a
 * header. The setters are private, so the values stay as constructed.
 */
namespace UiPath.TorvaVio.Telemetry.Events
{
    class TableFieldMetrics
    {
        public TableFieldMetrics(int taxonomyColumnCount, int extractedRowsCount, bool hasHeader)
        {
            TaxonomyColumnCount = taxonomyColumnCount;
            ExtractedRowsCount = extractedRowsCount;
            HasHeader = hasHeader;
        }

        public int TaxonomyColumnCount { get; private set; }

        public int ExtractedRowsCount { get; private set; }

        public bool HasHeader { get; private set; }
    }
}
