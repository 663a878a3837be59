/*
 * Serializable data holder for IWebServiceReference. ServiceType is kept as a string, and
 * WebServiceReferenceExtensions parses it back into the WebServiceType enum.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator
{
    [Serializable]
    public class WebServiceReference : IWebServiceReference
    {
        public string Namespace { get; set; }
        public string WebDocumentUri { get; set; }
        public string UniqueReference { get; set; }
        public List<string> Operations { get; set; }
        public string ServiceType { get; set; }
        public string RawDocument { get; set; }
        public bool LinkedResources { get; set; }
        public int Version { get; set; }
    }
}
