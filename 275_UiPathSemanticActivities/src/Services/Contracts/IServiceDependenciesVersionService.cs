using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// The versions of the services that the semantic server depends on.
    /// </summary>
    internal interface IServiceDependenciesVersionService
    {
        Task<ServiceDependenciesVersion> GetAsync(CancellationToken token);
    }
}
