/*
 * Converts field by field between ProjectWebService and the serializable IWebServiceReference. The
 * ServiceType enum travels as its name and is parsed back on return, and operations are copied
 * into new lists, so a reference can round-trip.
 */
using System;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.WebService.AssemblyGeneration;

namespace UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator
{
    public static class WebServiceReferenceExtensions
    {
        public static IWebServiceReference ToIWebServiceReference(this ProjectWebService projectWebService)
        {
            // ToList builds a new list, so later edits to the reference's Operations leave the
            // source's collection untouched. A null Operations collection throws
            // ArgumentNullException.
            return new WebServiceReference
            {
                Namespace = projectWebService.Namespace,
                UniqueReference = projectWebService.UniqueReference,
                WebDocumentUri = projectWebService.WebDocumentUri,
                Operations = projectWebService.Operations.ToList(),
                RawDocument = projectWebService.RawDocument,
                LinkedResources = projectWebService.LinkedResources,
                Version = projectWebService.Version,
                ServiceType = projectWebService.ServiceType.ToString()
            };
        }

        public static ProjectWebService ToProjectWebService(this IWebServiceReference webServiceReference)
        {
            // Enum.Parse is case-sensitive here and throws if ServiceType is null or is not a
            // WebServiceType name or number. A name produced by ToString on the outbound path, for
            // example, parses back to the same value.
            return new ProjectWebService(webServiceReference.Namespace,
                                         webServiceReference.WebDocumentUri,
                                         (WebServiceType)Enum.Parse(typeof(WebServiceType), webServiceReference.ServiceType),
                                         webServiceReference.Operations.ToList(),
                                         webServiceReference.RawDocument,
                                         webServiceReference.LinkedResources,
                                         webServiceReference.Version,
                                         webServiceReference.UniqueReference);
        }
    }
}
