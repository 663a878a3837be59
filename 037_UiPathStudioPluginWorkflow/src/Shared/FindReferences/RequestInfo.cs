namespace UiPath.Studio.Plugin.Workflow.Shared.FindReferences
{
    /// <summary>
    /// What a find-references query looked for, as its results' header shows it.
    /// </summary>
    public class RequestInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// The header of a query for the references of a model.
    /// </summary>
    public class ReferenceRequestInfo<T> : RequestInfo
    {
        public ReferenceRequestInfo(T model)
        {
            Model = model;
        }

        public T Model { get; }
    }
}
