namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// What a web framework (Workday, NetSuite, Coupa, SAP, ...) tells about an element; an element
    /// holds it and the execution strategies ask for the kind they need.
    /// </summary>
    internal interface IDOMFrameworkInfo
    {
    }
}
