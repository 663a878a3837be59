/*
 * Repairs a project's web service references whose generated files are not resolved on disk.
 * RepairAllServicesAsync collects the referenced service namespaces, and RepairServicesAsync goes
 * through them, skipping resolved ones and reporting each one it repairs. RepairServiceAsync
 * removes the reference, loads its document from the stored raw text or from its URI, fills
 * missing details from that document, and regenerates and saves the activity assembly through
 * AddServiceAsync. Afterwards it adds back either the rebuilt reference or the original one, so
 * the project keeps the service either way.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Contracts.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator;
using UiPath.WebService.AssemblyGeneration;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Generator;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Generator.Interfaces;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service.Interfaces;

namespace UiPath.Studio.WebServiceRepair.Services
{
    public sealed class WebServiceRepairService : IWebServiceRepairService
    {
        private readonly IWebServiceFileSystem _webServiceFileSystem;
        private readonly IActivitiesGeneratorService _activitiesGeneratorService;

        public WebServiceRepairService(
            IWebServiceFileSystem webServiceFileSystem,
            IActivitiesGeneratorService activitiesGeneratorService)
        {
            _webServiceFileSystem = webServiceFileSystem;
            _activitiesGeneratorService = activitiesGeneratorService;
        }
        
        public async Task RepairAllServicesAsync(IProject project, IProgress<string> progress, CancellationToken cancellationToken = default)
        {
            if(cancellationToken.IsCancellationRequested)
                return;
            
            // Empty when the project is null or has no referenced services, and then nothing is
            // repaired.
            string[] serviceNames = project?.ReferencedWebServices?.Select(o => o.Namespace)?.ToArray();
            if (serviceNames != null && serviceNames.Any())
            {
                await RepairServicesAsync(project, serviceNames, progress, cancellationToken);
            }
        }
        
                
        private async Task RepairServicesAsync(
            IProject project,
            System.Collections.Generic.IEnumerable<string> serviceNames,
            IProgress<string> progress, CancellationToken cancellationToken = default)
        {
            if(cancellationToken.IsCancellationRequested)
                return;
            
            // The list is copied so that removing and adding services during a repair does not
            // change the collection being looped over.
            var referencedServices = project?.ReferencedWebServices?.ToList();
                
            foreach (var service in referencedServices)
            {
                // Cancellation is checked only between services; each repair uses
                // CancellationToken.None and so runs to the end once it starts.
                if(cancellationToken.IsCancellationRequested)
                    return;
                
                if (serviceNames == null || serviceNames.Contains(service.Namespace))
                {
                    // A service whose files already resolve under the local data directory is
                    // skipped without any progress report.
                    if (_webServiceFileSystem.IsResolved(service.ToProjectWebService(), project.LocalDataDirectory))
                    {
                        continue;
                    }
                    
                    // The namespace is reported before the repair starts, so the client sees which
                    // service is being worked on.
                    progress?.Report(service.Namespace);
                    
                    // The repair runs only when BeginEditService allows editing of this service.
                    if (_webServiceFileSystem == null || await _webServiceFileSystem.BeginEditService(service.Namespace, project))
                    {
                        await RepairServiceAsync(project, service.Namespace);
                    }
                }
            }
        }
        
        private async Task<GenerationStatus> RepairServiceAsync(IProject project, string serviceName)
        {
            // The service is removed first; a successful generation adds the rebuilt service back,
            // while a failed repair restores the original reference.
            var webService = project.RemoveWebService(serviceName).ToProjectWebService();
            // When no web service comes back from the removal, there is nothing to rebuild and the
            // method returns CraftingProjectMissing.
            if (webService == null)
            {
                return GenerationStatus.CraftingProjectMissing;
            }

            var serviceDocument = await TryLoadDocumentAsync(webService, CancellationToken.None);
            if (!serviceDocument.IsSuccess)
            {
                project.AddWebService(webService.ToIWebServiceReference());
                return GenerationStatus.DocumentModelMissing;
            }

            // Details already saved in the reference come first; the document only fills in what
            // is missing.
            var newService = UpdateServiceFromDocument(webService, serviceDocument.WebServiceInnerObject);
            
            var status = await AddServiceAsync(project, newService, serviceDocument.WebServiceInnerObject, false, CancellationToken.None);
            
            if (status == GenerationStatus.Success)
            {
                project.AddWebService(newService.ToIWebServiceReference());
            }
            else
            {
                project.AddWebService(webService.ToIWebServiceReference());
            }

            return status;
        }
        
        private ProjectWebService UpdateServiceFromDocument(ProjectWebService service, IWebDocument<IClientInfo<BaseActivityModel>> document)
        {
            // Each of the three values keeps the service's own value when it has one and otherwise
            // takes the document's. For example, a reference with no stored operations and a
            // document listing operations A and B gives [A, B], so every operation in the document
            // is generated.
            string rawDocument = null;
            WebServiceType? serviceType = null;
            System.Collections.Generic.List<string> operations = null;

            if (string.IsNullOrEmpty(service.RawDocument))
            {
                rawDocument = document.RawDocument;
            }
            else
            {
                rawDocument = service.RawDocument;
            }

            if (!service.ServiceType.HasValue)
            {
                serviceType = document.ServiceType;
            }
            else
            {
                serviceType = service.ServiceType;
            }

            if (service.Operations == null || !service.Operations.Any())
            {
                operations = document.Operations.Select(o=>o.Id).ToList();
            }
            else
            {
                operations = service.Operations;
            }

            return new ProjectWebService(
                            service.Namespace,
                            service.WebDocumentUri,
                            serviceType,
                            operations,
                            rawDocument,
                            service.LinkedResources);
        }
        
        public async Task<GenerationStatus> AddServiceAsync(
            IProject project,
            ProjectWebService webService,
            IWebDocument<IClientInfo<BaseActivityModel>> document,
            bool includeDebug,
            CancellationToken ct)
        {
            // Keeps the document's operation objects whose Id matches a selected id, ignoring case
            // with the current culture, in document order. For example, document operations
            // GetUser and ListUsers with selected ids ["getuser"] give [GetUser]; selected ids the
            // document lacks are dropped, and a repeated id gives a repeated operation.
            var operations = document.Operations.Join(webService.Operations, os => os.Id, od => od, (os, od) => os, StringComparer.CurrentCultureIgnoreCase).ToList();

            var generationStatus = new ClientArguments
            {
                Namespace = webService.Namespace,
                LinkedResources = webService.LinkedResources,
            };

            GenerationResult generationResult = _activitiesGeneratorService.GenerateActivities(
                document,
                operations,
                generationStatus,
                includeDebug,
                webService.UniqueReference);

            // When generation fails, nothing is written and the generator's status is returned
            // unchanged.
            if (generationResult.Status != GenerationStatus.Success)
            {
                return generationResult.Status;
            }

            var writer = new InProcDllWriter(generationResult);

            var saveResult = await _webServiceFileSystem.SaveServiceFilesAsync(webService, project.Directory, project.LocalDataDirectory, writer);

            // A failed save is reported as FileExists.
            return saveResult ? GenerationStatus.Success : GenerationStatus.FileExists;
        }

        public async Task<WebServiceGenericResult<IWebDocument<IClientInfo<BaseActivityModel>>>> TryLoadDocumentAsync(ProjectWebService webService, CancellationToken ct)
        {
            // Stored raw text takes priority, so a reference that keeps its document text is
            // rebuilt without fetching the URI.
            if (!string.IsNullOrWhiteSpace(webService.RawDocument)) // load document from text
            {
                return await TryLoadDocumentTextAsync(webService.WebDocumentUri, webService.RawDocument, webService.ServiceType, ct);
            }
            else // load document from disk
            {
                return await TryLoadDocumentUriAsync(webService.WebDocumentUri, ct);
            }
        }
        
        public async Task<WebServiceGenericResult<IWebDocument<IClientInfo<BaseActivityModel>>>> TryLoadDocumentTextAsync(string documentUri, string text, WebServiceType? serviceType, CancellationToken ct)
        {
            // Without a service type the text cannot be parsed, so an error result is returned at
            // once.
            if (serviceType == null)
            {
                return WebServiceGenericResult<IWebDocument<IClientInfo<BaseActivityModel>>>.Error();
            }

            try
            {
                return await _activitiesGeneratorService.LoadDocumentTextAsync(documentUri, text, serviceType.Value, ct);
            }
            catch (Exception ex)
            {
                // Any parse failure is traced and returned as an error result, so
                // RepairServiceAsync restores the original reference.
                ex.Trace();
                return WebServiceGenericResult<IWebDocument<IClientInfo<BaseActivityModel>>>.Error();
            }
        }

        public async Task<WebServiceGenericResult<IWebDocument<IClientInfo<BaseActivityModel>>>> TryLoadDocumentUriAsync(string documentUri, CancellationToken ct)
        {
            if (string.IsNullOrWhiteSpace(documentUri))
            {
                return WebServiceGenericResult<IWebDocument<IClientInfo<BaseActivityModel>>>.Error();
            }

            try
            {
                var result = await _activitiesGeneratorService.LoadDocumentAsync(documentUri, ct);
                return result;
            }
            catch (Exception ex)
            {
                ex.Trace();
                // Only an access-denied failure is rethrown, keeping its stack; it goes through
                // RepairServiceAsync and ends the repair loop for the remaining services.
                if (ex is UnauthorizedAccessException)
                {
                    throw;
                }
                return WebServiceGenericResult<IWebDocument<IClientInfo<BaseActivityModel>>>.Error();
            }
        }
    }
}
