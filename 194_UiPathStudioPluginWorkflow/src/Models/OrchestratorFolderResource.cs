/*
 * Serializable data holder grouping a folder's asset, queue and process resource arrays, each
 * paired with a URL string; it has no behavior.
 */
using System;
using UiPath.Studio.Orchestrator.Folders.Models;

namespace UiPath.Studio.Plugin.Workflow.Models
{
    [Serializable]
    public class OrchestratorFolderResource
    {
        public AssetResource[] Assets { get; set; }

        public QueueResource[] Queues { get; set; }
        public ProcessResource[] Processes { get; set; }
        public string AssetsUrl { get; set; }
        public string QueuesUrl { get; set; }
        public string ProcessesUrl { get; set; }
    }
}
