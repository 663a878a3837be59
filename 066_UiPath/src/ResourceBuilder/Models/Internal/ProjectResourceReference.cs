/*
 * Wraps the sequence of project resource identifiers passed in. The sequence is stored by
 * reference and is never enumerated here.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace UiPath.ResourceBuilder.Models.Internal;

public class ProjectResourceReference
{
    public ProjectResourceReference(IEnumerable<ProjectResourceIdentifier> projectResources)
    {
        ProjectResources = projectResources;
    }

    [Required]
    public IEnumerable<ProjectResourceIdentifier> ProjectResources { get; }
}
