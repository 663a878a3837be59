/*
 * Contract for a disposable holder that exposes one wrapped web document.
 */
using System;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Generator;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Generator.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ActivitiesGenerator.Services
{
    public interface IWebDocumentFacade : IDisposable
    {
        IWebDocument<IClientInfo<BaseActivityModel>> WebDocument { get; }
    }
}
