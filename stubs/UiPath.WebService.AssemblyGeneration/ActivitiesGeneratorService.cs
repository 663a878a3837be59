// Stand-in for the web-service generator library's document loading and generation: a WSDL's
// port-type operations or an OpenAPI document's operation ids (else method and path) become the
// operations; the generated assembly holds one public type per chosen operation in the service's
// namespace.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Generator;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Generator.Interfaces;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service.Interfaces;

namespace UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Generator
{
    public sealed class GenerationResult
    {
        internal GenerationResult(GenerationStatus status, string serviceNamespace = null, IReadOnlyCollection<string> typeNames = null)
        {
            Status = status;
            Namespace = serviceNamespace;
            TypeNames = typeNames ?? Array.Empty<string>();
        }

        public GenerationStatus Status { get; }
        public string Namespace { get; }
        public IReadOnlyCollection<string> TypeNames { get; }

        /// <summary>Saves the generated assembly at the path (its folder is created).</summary>
        public void WriteDll(string path)
        {
#if NETFRAMEWORK
            var fullPath = Path.GetFullPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            var name = new AssemblyName(Path.GetFileNameWithoutExtension(fullPath));
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, System.Reflection.Emit.AssemblyBuilderAccess.Save, Path.GetDirectoryName(fullPath));
            var module = assembly.DefineDynamicModule(name.Name, Path.GetFileName(fullPath));
            foreach (var typeName in TypeNames)
            {
                module.DefineType($"{Namespace}.{typeName}", TypeAttributes.Public | TypeAttributes.Class).CreateType();
            }
            assembly.Save(Path.GetFileName(fullPath));
#else
            throw new PlatformNotSupportedException("Generated assemblies are saved on .NET Framework only.");
#endif
        }
    }
}

namespace UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service.Interfaces
{
    public interface IActivitiesGeneratorService
    {
        Task<WebServiceGenericResult<IWebDocument<IClientInfo<BaseActivityModel>>>> LoadDocumentAsync(string documentUri, CancellationToken ct);

        Task<WebServiceGenericResult<IWebDocument<IClientInfo<BaseActivityModel>>>> LoadDocumentTextAsync(string documentUri, string text, WebServiceType serviceType, CancellationToken ct);

        GenerationResult GenerateActivities(IWebDocument<IClientInfo<BaseActivityModel>> document, IEnumerable<ClientOperation> operations,
            ClientArguments arguments, bool includeDebug, string uniqueReference);
    }
}

namespace UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service
{
    public sealed class ActivitiesGeneratorService : IActivitiesGeneratorService
    {
        private static readonly XNamespace Wsdl = "http://schemas.xmlsoap.org/wsdl/";

        public async Task<WebServiceGenericResult<IWebDocument<IClientInfo<BaseActivityModel>>>> LoadDocumentAsync(string documentUri, CancellationToken ct)
        {
            string text;
            if (Uri.TryCreate(documentUri, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                using (var client = new HttpClient())
                {
                    text = await client.GetStringAsync(uri);
                }
            }
            else
            {
                text = File.ReadAllText(uri != null && uri.IsFile ? uri.LocalPath : documentUri);
            }

            var type = text.TrimStart().StartsWith("<") ? WebServiceType.Soap : WebServiceType.Swagger;
            return await LoadDocumentTextAsync(documentUri, text, type, ct);
        }

        public Task<WebServiceGenericResult<IWebDocument<IClientInfo<BaseActivityModel>>>> LoadDocumentTextAsync(string documentUri, string text, WebServiceType serviceType, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var operations = serviceType == WebServiceType.Soap ? SoapOperations(text) : SwaggerOperations(text);
            IWebDocument<IClientInfo<BaseActivityModel>> document = new WebDocument(text, serviceType, operations);
            return Task.FromResult(WebServiceGenericResult<IWebDocument<IClientInfo<BaseActivityModel>>>.Success(document));
        }

        public GenerationResult GenerateActivities(IWebDocument<IClientInfo<BaseActivityModel>> document, IEnumerable<ClientOperation> operations,
            ClientArguments arguments, bool includeDebug, string uniqueReference)
        {
            if (document == null)
            {
                return new GenerationResult(GenerationStatus.DocumentModelMissing);
            }

            var names = operations.Select(o => o.Id).ToList();
            if (names.Count == 0)
            {
                return new GenerationResult(GenerationStatus.NoOperations);
            }

            return new GenerationResult(GenerationStatus.Success, arguments.Namespace, names);
        }

        private static IEnumerable<string> SoapOperations(string text) =>
            XDocument.Parse(text).Descendants(Wsdl + "portType").Elements(Wsdl + "operation")
                .Select(o => (string)o.Attribute("name")).Where(n => !string.IsNullOrEmpty(n));

        private static IEnumerable<string> SwaggerOperations(string text)
        {
            var paths = JObject.Parse(text)["paths"] as JObject;
            if (paths == null)
            {
                return Enumerable.Empty<string>();
            }

            return paths.Properties().SelectMany(path => ((JObject)path.Value).Properties()
                .Select(method => (string)method.Value["operationId"] ?? Identifier(method.Name + path.Name)));
        }

        private static string Identifier(string text) =>
            new string(text.Where(char.IsLetterOrDigit).ToArray());
    }
}
