/*
 * Read-only request for loading a schema. It records whether the schema is the source side, the
 * indicated element data and the detection type data, all set once in the constructor.
 */
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Contracts
{
    internal class LoadSchemaRequest
    {
        public LoadSchemaRequest(bool isSource, IndicateElementData indicateElement, DetectionTypeData detectionTypeData)
        {
            IsSource = isSource;
            DetectionTypeData = detectionTypeData;
            IndicateElement = indicateElement;
        }

        public DetectionTypeData DetectionTypeData { get; }
        public bool IsSource { get; }
        public IndicateElementData IndicateElement { get; }
    }
}
