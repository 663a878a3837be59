namespace UiPath.Core.Activities
{
    // The system activities that the designers read names from.

    /// <summary>Runs its body for each row of a data table.</summary>
    public class ForEachRow
    {
        public const string CurrentRowVariableName = "CurrentRow";
    }

    /// <summary>Runs its body a number of times.</summary>
    public class RepeatNumberOfTimesX
    {
        public const string CurrentItemVariableName = "currentIndex";
    }

    /// <summary>Runs a workflow file with the arguments given by name.</summary>
    public class InvokeWorkflowFile
    {
        public System.Collections.Generic.Dictionary<string, System.Activities.Argument> Arguments { get; set; }
    }

    /// <summary>The design API's features that the view models ask for by name.</summary>
    public enum IWorkflowDesignApiFeatures
    {
        WorkflowOperationsV2
    }
}
