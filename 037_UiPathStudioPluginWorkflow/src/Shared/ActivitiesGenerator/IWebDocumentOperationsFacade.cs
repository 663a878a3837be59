/*
 * Disposable, read-only view of a web service document: its client operations, service name,
 * reserved names, raw text and service type.
 */
using System;
using System.Collections.Generic;
using UiPath.WebService.AssemblyGeneration;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Generator;

namespace UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator
{
    public interface IWebDocumentOperationsFacade : IDisposable
    {
        IReadOnlyCollection<ClientOperation> Operations { get; }

        string ServiceName { get; }

        IReadOnlyCollection<string> ReservedServiceNames { get; }

        string RawDocument { get; }

        WebServiceType ServiceType { get; }
    }
}
