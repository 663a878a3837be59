/*
 * Exposes a wrapped web document's operations, service names, raw text and service type by
 * forwarding each read to that document. Disposing the facade also disposes the document when the
 * document implements IDisposable.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator;
using UiPath.WebService.AssemblyGeneration;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Generator;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Generator.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ActivitiesGenerator.Services
{
    public class WebDocumentFacade : MarshalByRefServiceBase, IWebDocumentOperationsFacade, IWebDocumentFacade
    {
        public WebDocumentFacade(IWebDocument<IClientInfo<BaseActivityModel>> webDocument)
        {
            WebDocument = webDocument;
        }

        public IWebDocument<IClientInfo<BaseActivityModel>> WebDocument { get; }

        /// <summary>
        /// Each of these getters reads the document on every call, so values always reflect the
        /// document's current state.
        /// </summary>
        public IReadOnlyCollection<ClientOperation> Operations => WebDocument.Operations;

        public string ServiceName => WebDocument.ServiceName;

        public IReadOnlyCollection<string> ReservedServiceNames => WebDocument.ReservedServiceNames;

        public string RawDocument => WebDocument.RawDocument;

        public WebServiceType ServiceType => WebDocument.ServiceType;

        /// <summary>
        /// The document is released before the base disposal runs, and a document that is not
        /// IDisposable is simply left alone.
        /// </summary>
        protected override void OnDisposing()
        {
            (WebDocument as IDisposable)?.Dispose();
            base.OnDisposing();
        }
    }
}
