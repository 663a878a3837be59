namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A template that a document factory makes new documents (files of the project) from.
    /// </summary>
    public interface IDocumentTemplate : ITemplate
    {
        /// <summary>The path of the file to create.</summary>
        string Destination { get; set; }
    }

    public static class DocumentTemplateExtensions
    {
        extension(IDocumentTemplate template)
        {
            /// <summary>A template can make a document once it has a destination.</summary>
            public bool IsValid => !string.IsNullOrEmpty(template.Destination);
        }
    }
}
