using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Finds the URL of the semantic server.
    /// </summary>
    internal interface ISemanticServerLocatorService
    {
        bool UsesConfigService { get; }

        Task<string> GetServerURLAsync();

        /// <summary>From now on the server is the one that the integration's access provider names.</summary>
        void EnableIntegratedMode();
    }
}
