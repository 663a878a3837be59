/*
 * Request carrying a solution context whose handler returns its exportable items.
 */
using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Solutions;

public record SolutionGetExportableItemsRequest(ISolutionContext Context) : IRequest<ExportableSolutionItems>;
