/*
 * Contract that turns a UI node into a DOM, shaped by ExtractOptions and cancellable through a
 * token.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Contracts.Models;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Contracts.Services;

public interface IExtractorService
{
    public Task<DOM> ExtractDOMAsync(IUiNodeX node, ExtractOptions options, CancellationToken token);
}
