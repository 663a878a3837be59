using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Attributes;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Services;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Loads the server configuration once and hands out its values by key.
    /// </summary>
    internal interface IServerConfigurationService
    {
        Task LoadAsync();

        /// <summary>In integrated mode the configuration is asked for with the integration's token.</summary>
        void Initialize(bool isIntegratedMode);

        Task<T> GetAsync<T>(ServerConfigurationKey key, CancellationToken token = default) where T : class;
    }
}
