/*
 * Pairs one taxonomy field type name with a count for it, as an element of
 * RunDataExtractionScopeEvent's array.
 */
namespace UiPath.TorvaVio.Telemetry.Events.DataExtractionScope
{
    class TaxonomyFieldMetrics
    {
        public TaxonomyFieldMetrics(string fieldType, int fieldTypeCount)
        {
            FieldType = fieldType;
            FieldTypeCount = fieldTypeCount;
        }
        
        public string FieldType { get; }
        
        public int FieldTypeCount { get; }
    }
}
