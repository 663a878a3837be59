namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// What a detection left behind for a schema (a data table, a PDF's pages, a DOM's recovery cache,
    /// a document's text, ...): a schema holds it and its users cast it to the kind they need.
    /// </summary>
    internal interface IDetectionData
    {
    }
}
