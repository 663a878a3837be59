/*
 * Deployment resources, starting empty, together with an optional folder context.
 */
using System.Collections.Generic;

namespace UiPath.ResourceBuilder.Models.Response;

public class DeploymentEntities
{
    public List<DeploymentResource> Resources { get; set; } = [];
    public FolderContext? FolderInfo { get; set; }
}
