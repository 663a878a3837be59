/*
 * Solution data with its id, name and projects, plus an update payload that carries only a new
 * solution name.
 */
using System.Collections.Generic;

namespace UiPath.Studio.WebProjects.Models
{
    public sealed class WebSolutionDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public IEnumerable<ProjectDto> Projects { get; set; }
    }

    public sealed class UpdateSolutionDto
    {
        public string Name { get; set; }
    }
}
