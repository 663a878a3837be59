/*
 * Holds one extractor's figures for RunDataExtractionScopeEvent: class name, run time, simple and
 * table value counts, their derived total, requested field count, and a TableFieldMetrics entry
 * for each table.
 */
using System.Collections.Generic;

namespace UiPath.TorvaVio.Telemetry.Events
{
    class RunExtractorMetrics
    {
        public RunExtractorMetrics(string extractorClassName, long runMilliseconds, int simpleValuesCount, int tableValuesCount, 
                                    int requestedFieldCount, List<Events.TableFieldMetrics> tableFieldMetrics)
        {
            ExtractorClassName = extractorClassName;
            RunMilliseconds = runMilliseconds;
            ExtractedSimpleValuesCount = simpleValuesCount;
            ExtractedTableValuesCount = tableValuesCount;
            // The total is computed once from the two counts; for example, 5 simple values plus 3
            // table values gives 8. It stays consistent because all three properties are get-only.
            ExtractedValuesCount = ExtractedSimpleValuesCount + ExtractedTableValuesCount;
            RequestedFieldCount = requestedFieldCount;
            TableFieldMetrics = tableFieldMetrics;
        }

        public string ExtractorClassName { get; }
        
        public long RunMilliseconds { get; }
        
        public int ExtractedSimpleValuesCount { get; }
        
        public int ExtractedTableValuesCount { get; }
        
        public int ExtractedValuesCount { get; }
        
        public int RequestedFieldCount { get; }

        public List<Events.TableFieldMetrics> TableFieldMetrics { get; }
    }
}
