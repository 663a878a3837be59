/*
 * Response wrapping deployment resources. The list starts empty rather than null.
 */
using System.Collections.Generic;

namespace UiPath.ResourceBuilder.Models.Response;

public class DeploymentResourcesResponse
{
    public List<DeploymentResource> Resources { get; set; } = [];
}
