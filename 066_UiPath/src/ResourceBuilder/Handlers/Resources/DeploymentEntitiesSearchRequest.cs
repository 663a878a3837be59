/*
 * Request for one folder's deployment resources and subfolders; a null FolderKey means the
 * solution root.
 */
using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public record DeploymentEntitiesSearchRequest(ISolutionContext Context, Guid? FolderKey = null) : IRequest<DeploymentEntities>;
