/*
 * Carries a bindings file's JSON text as a request answered with exportable solution items.
 */
using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public record GetExportableItemsBasedOnBindingsRequest(string BindingsJson) : IRequest<ExportableSolutionItems>;
