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

        /// <summary>The ids of the operations that activities are generated for; empty for all.</summary>
        System.Collections.Generic.List<string> Operations { get; }

        /// <summary>The name of the document's service type.</summary>
        string ServiceType { get; }

        /// <summary>The description document's text, kept so that it can be read again offline.</summary>
        string RawDocument { get; }

        bool LinkedResources { get; }

        int Version { get; }
    }
}
