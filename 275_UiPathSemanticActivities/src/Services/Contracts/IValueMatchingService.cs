using UiPath.Semantic.Activities.Models.Caching;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Extensions;
using UiPath.UIAutomationNext.Logger;
using System.Threading;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Asks the semantic server which of the given values matches a value.
    /// </summary>
    internal interface IValueMatchingService
    {
        Task<string> GetAsync(ValueMatchingRequest request, CancellationToken token);
    }
}
