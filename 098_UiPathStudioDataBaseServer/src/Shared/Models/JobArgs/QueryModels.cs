using System;
using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.DataBaseServer.Shared.Ipc;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs
{
    /// <summary>Asks for the activities that the workflows hold and the files they invoke.</summary>
    [Serializable]
    public class QueryActivityReferencesArgs
    {
        public IReadOnlyCollection<string> Workflows { get; set; }
    }

    /// <summary>The activity references found in one workflow (the invoker).</summary>
    [Serializable]
    public class QueryActivityReferencesResult
    {
        public string InvokerFileName { get; set; }

        public List<ActivityReference> References { get; set; }
    }

    /// <summary>Asks for the parsed models of the workflows (for the analyzer).</summary>
    [Serializable]
    public class QueryWorkflowModelArgs
    {
        public IReadOnlyCollection<string> Workflows { get; set; }
    }

    /// <summary>One workflow's parsed model (serialized), or the error that kept it from being read.</summary>
    [Serializable]
    public class QueryWorkflowModelResult
    {
        public string Error { get; set; }

        public BinaryValue WorkflowModel { get; set; }
    }

    /// <summary>Asks for the triggers and start-trigger blocks of the workflows.</summary>
    [Serializable]
    public class QueryTriggerModelArgs
    {
        public IReadOnlyCollection<string> Workflows { get; set; }
    }

    /// <summary>The triggers and start-trigger blocks found in one workflow.</summary>
    [Serializable]
    public class QueryTriggerModelResult
    {
        public IEnumerable<ITriggerModel> TriggerModels { get; set; }

        public IEnumerable<IStartTriggersModel> StartTriggersModels { get; set; }
    }

    /// <summary>Asks for the files that the workflows invoke.</summary>
    [Serializable]
    public class QueryReferencedFilesArgs
    {
        public IReadOnlyCollection<string> Workflows { get; set; }
    }

    /// <summary>The files that one workflow invokes.</summary>
    [Serializable]
    public class QueryReferencedFilesResult
    {
        public IEnumerable<ReferencedFile> References { get; set; }
    }

    /// <summary>A file that a workflow invokes: its name, and whether the name is written as a literal.</summary>
    [Serializable]
    public class ReferencedFile
    {
        public string ReferencedFileName { get; set; }

        /// <summary>False when the name is an expression (the file can't be known without running it); null when unknown.</summary>
        public bool? HasLiteralExpression { get; set; }
    }
}
