/*
 * List of validated solution resources, starting empty.
 */
using System.Collections.Generic;

namespace UiPath.ResourceBuilder.Models.Response;

public class ValidatedSolutionResources
{
    public List<ValidatedSolutionResource> Resources { get; set; } = [];
}
