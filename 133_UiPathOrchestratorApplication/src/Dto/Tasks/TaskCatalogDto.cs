using System;

namespace UiPath.Orchestrator.Application.Dto.Tasks
{
    /// <summary>
    /// A task catalog: the named group that tasks are filed under in a folder.
    /// </summary>
    public class TaskCatalogDto
    {
        public Guid Key { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
