using System;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    /// <summary>
    /// A result found by the designer search, in the designer that WorkflowId names. Results
    /// cross to the designer's domain, so they are serializable.
    /// </summary>
    [Serializable]
    public class DesignerSearchResultId : SearchResultId
    {
        public string WorkflowId { get; set; }
    }

    /// <summary>
    /// A result found in a workflow's file (opened to show the result). Its id alone names an
    /// argument of the workflow; the kinds below name the other things found.
    /// </summary>
    [Serializable]
    public class DesignerLocalizedSearchResultId : DesignerSearchResultId
    {
        public string FilePath { get; set; }
    }

    /// <summary>An activity found by its annotation or name; IdRef names it in the workflow.</summary>
    [Serializable]
    public class DesignerActivitySearchResultId : DesignerLocalizedSearchResultId
    {
        public string IdRef { get; set; }

        /// <summary>The short name of the activity's type (the search matches it too).</summary>
        public string ActivityTypeName { get; set; }
    }

    /// <summary>A variable (its name is the id) of the activity that IdRef names.</summary>
    [Serializable]
    public class DesignerVariableSearchResultId : DesignerLocalizedSearchResultId
    {
        public string IdRef { get; set; }
    }

    /// <summary>A property (its path is the id) of the activity that IdRef names.</summary>
    [Serializable]
    public class DesignerPropertySearchResultId : DesignerLocalizedSearchResultId
    {
        public string IdRef { get; set; }
    }

    /// <summary>A namespace (the id) that the workflow imports.</summary>
    [Serializable]
    public class DesignerImportSearchResultId : DesignerLocalizedSearchResultId
    {
    }

    /// <summary>A common scenario offered in the workflow; the id is its key among the scenarios found.</summary>
    [Serializable]
    public class DesignerCommonScenarioSearchResultId : DesignerSearchResultId
    {
    }
}
