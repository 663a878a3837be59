// Stand-in for the web-service generator library's models, written from their callers.
using System.Collections.Generic;
using System.Linq;

namespace UiPath.WebService.AssemblyGeneration
{
    public enum WebServiceType
    {
        Soap,
        Swagger,
    }

    /// <summary>
    /// A web service as the project keeps it: its namespace, document, service type and chosen operations.
    /// </summary>
    public class ProjectWebService
    {
        public ProjectWebService(string serviceNamespace, string webDocumentUri, WebServiceType? serviceType, List<string> operations,
            string rawDocument, bool linkedResources, int version = 1, string uniqueReference = null)
        {
            Namespace = serviceNamespace;
            WebDocumentUri = webDocumentUri;
            ServiceType = serviceType;
            Operations = operations ?? new List<string>();
            RawDocument = rawDocument;
            LinkedResources = linkedResources;
            Version = version;
            UniqueReference = uniqueReference;
        }

        public string Namespace { get; }
        public string WebDocumentUri { get; }
        public WebServiceType? ServiceType { get; }
        public List<string> Operations { get; }
        public string RawDocument { get; }
        public bool LinkedResources { get; }
        public int Version { get; }
        public string UniqueReference { get; }
    }

    public sealed class ClientArguments
    {
        public string Namespace { get; set; }
        public bool LinkedResources { get; set; }
    }

    public sealed class WebServiceGenericResult<T>
    {
        private WebServiceGenericResult(bool isSuccess, T value)
        {
            IsSuccess = isSuccess;
            WebServiceInnerObject = value;
        }

        public bool IsSuccess { get; }
        public T WebServiceInnerObject { get; }

        public static WebServiceGenericResult<T> Success(T value) => new WebServiceGenericResult<T>(true, value);
        public static WebServiceGenericResult<T> Error() => new WebServiceGenericResult<T>(false, default);
    }
}

namespace UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Generator
{
    public enum GenerationStatus
    {
        Success,
        CraftingProjectMissing,
        DocumentModelMissing,
        FileExists,
        NoOperations,
    }

    /// <summary>One operation of a service document.</summary>
    public sealed class ClientOperation
    {
        public ClientOperation(string id) => Id = id;

        public string Id { get; }
    }

    /// <summary>The activity model a document's client is generated with.</summary>
    public class BaseActivityModel
    {
    }
}

namespace UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Generator.Interfaces
{
    using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Generator;

    public interface IClientInfo<out TActivityModel> where TActivityModel : BaseActivityModel
    {
    }

    /// <summary>A loaded service document: its text, type and operations.</summary>
    public interface IWebDocument<out TClientInfo>
    {
        string RawDocument { get; }
        WebServiceType ServiceType { get; }
        IReadOnlyCollection<ClientOperation> Operations { get; }

        /// <summary>The service's name as the document gives it (a WSDL service's name, an API's title); null when it gives none.</summary>
        string ServiceName { get; }

        /// <summary>Names that the generated service can't take (the document's own type names).</summary>
        IReadOnlyCollection<string> ReservedServiceNames { get; }
    }

    internal sealed class WebDocument : IWebDocument<IClientInfo<BaseActivityModel>>
    {
        public WebDocument(string rawDocument, WebServiceType serviceType, IEnumerable<string> operationIds)
        {
            RawDocument = rawDocument;
            ServiceType = serviceType;
            Operations = operationIds.Distinct().Select(id => new ClientOperation(id)).ToList();
        }

        public string RawDocument { get; }
        public WebServiceType ServiceType { get; }
        public IReadOnlyCollection<ClientOperation> Operations { get; }

        public string ServiceName
        {
            get
            {
                var match = System.Text.RegularExpressions.Regex.Match(RawDocument ?? string.Empty,
                    "<(?:\\w+:)?service\\s+name=\"(?<name>[^\"]+)\"|\"title\"\\s*:\\s*\"(?<name>[^\"]+)\"");
                return match.Success ? match.Groups["name"].Value : null;
            }
        }

        public IReadOnlyCollection<string> ReservedServiceNames =>
            System.Text.RegularExpressions.Regex.Matches(RawDocument ?? string.Empty, "<(?:\\w+:)?(?:complexType|simpleType|element)\\s+name=\"(?<name>[^\"]+)\"")
                .Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups["name"].Value).Distinct().ToList();
    }
}
