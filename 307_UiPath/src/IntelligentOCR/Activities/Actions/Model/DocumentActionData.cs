using System;
using Newtonsoft.Json;

namespace UiPath.IntelligentOCR.Activities.Actions.Model
{
    /// <summary>
    /// Base class for action data
    /// </summary>
    public abstract class DocumentActionData
    {
        /// <summary>
        /// Represent the type of the action
        /// </summary>
        [JsonIgnore()]
        public abstract DocumentActionType Type { get; }

        /// <summary>
        /// The id of a specific task.
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// The status of an action.
        /// </summary>
        public DocumentActionStatus? Status { get; set; }

        /// <summary>
        /// The title of the task.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The priority of a task.
        /// </summary>
        public DocumentActionPriority? Priority { get; set; }

        /// <summary>
        /// Task catalog name.
        /// </summary>
        public string TaskCatalogName { get; set; }

        /// <summary>
        /// Task relative url in Orchestrator
        /// </summary>
        [JsonIgnore()]
        public string TaskUrl { get; internal set; }

        /// <summary>
        /// Folder path in Orchestrator
        /// </summary>
        public string FolderPath { get; set; }

        /// <summary>
        /// The data of the task.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Created action.
        /// </summary>
        public string Action { get; set; }
    }
}
