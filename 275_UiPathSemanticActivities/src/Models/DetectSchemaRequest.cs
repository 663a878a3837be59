using UiPath.Semantic.Activities.Models.Contracts;

namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// A schema detection request for an indicated element.
    /// </summary>
    internal class DetectSchemaRequest : IDetectSchemaRequest
    {
        public DetectionTypeData DetectionTypeData { get; set; }

        public IndicateElementData IndicateElement { get; set; }

        public bool IsSource { get; set; }
    }
}
