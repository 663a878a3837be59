/*
 * Records one derived-part correction as a field type and a part id, as an element of
 * PresentVSEvent's array.
 */
using Newtonsoft.Json;

namespace UiPath.TorvaVio.Telemetry.Events.PresentValidationStation
{
    class DerivedPartCorrection
    {
        /// <summary>
        /// Newtonsoft.Json builds instances through this constructor and matches JSON keys to the
        /// parameter names.
        /// </summary>
        [JsonConstructor]
        public DerivedPartCorrection(string fieldType, string derivedPartId)
        {
            FieldType = fieldType;
            DerivedPartId = derivedPartId;
        }
        
        public string FieldType { get; private set; }
        
        public string DerivedPartId { get; private set; }
    }
}
