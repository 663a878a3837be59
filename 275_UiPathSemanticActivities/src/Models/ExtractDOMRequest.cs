
/*
 * Bundles the indicated element with the switches that steer a DOM extraction and an optional
 * recovery cache; as a record with init-only members, it is fixed once built.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal record ExtractDOMRequest
    {
        public IndicateElementData IndicateData { get; init; }
        // ---------------------------
        // Shared Settings (persisted)
        // ---------------------------
        public bool ExtractCVTables { get; init; } = false;
        /// <summary>
        /// Every detection switch defaults to on except ExtractCVTables, so a bare request skips
        /// only CV tables.
        /// </summary>
        public bool ExtractFrameworkTables { get; init; } = true;
        public bool EnableDOMRelationsAnchors { get; init; } = true;
        public bool EnableCVElementDetection { get; init; } = true;
        public bool EnableTopLayerDetection {  get; init; } = true;
        // ---------------------------
        // CLI Settings (not persisted)
        // ---------------------------
        public DOMRecoveryCache RecoveryCache { get; init; }
    }
}
