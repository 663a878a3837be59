namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A web service that the project references.
    /// </summary>
    public interface IWebServiceReference
    {
        /// <summary>The namespace that the service's generated types are put in.</summary>
        string Namespace { get; }

        /// <summary>The address of the service's description document.</summary>
        string WebDocumentUri { get; }

        /// <summary>Tells apart two references of the same service.</summary>
        string UniqueReference { get; }
    }
}
