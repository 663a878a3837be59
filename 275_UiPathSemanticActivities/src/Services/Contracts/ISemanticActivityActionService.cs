using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Exceptions;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// The semantic activities' actions that need the GPT service.
    /// </summary>
    internal interface ISemanticActivityActionService
    {
        Task<UIExtractedData> ExtractUnstructuredDataAsync(IExtractUnstructuredDataData data, CancellationToken token);
    }
}
