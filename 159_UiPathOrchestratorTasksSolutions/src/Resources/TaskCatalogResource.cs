using System;
using UiPath.Orchestrator.AutomationSolutions.Core.Resources;

namespace UiPath.Orchestrator.Tasks.Solutions.Resources
{
    /// <summary>
    /// A task catalog as a solution carries it, with the fully qualified name of its folder.
    /// </summary>
    public class TaskCatalogResource : ISolutionResource
    {
        public Kind Kind => Kind.Task;

        public Guid Key { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string FolderPath { get; set; }
    }
}
