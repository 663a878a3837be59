namespace UiPath.Semantic.Activities.Models.Contracts
{
    /// <summary>
    /// What a schema detection runs on: the indicated element, the detection type chosen for it, and whether it is
    /// the source or the destination of the copy.
    /// </summary>
    internal interface IDetectSchemaRequest
    {
        DetectionTypeData DetectionTypeData { get; }

        IndicateElementData IndicateElement { get; }

        bool IsSource { get; }
    }
}
