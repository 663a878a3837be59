// Stand-in for the activities contracts: the registry through which the studio's designer hands its
// information (such as the current theme name) to activity designers. The studio sets the instance;
// nothing here does.
namespace UiPath.Activities.Contracts
{
    public class WorkflowDesignerContractRegistry
    {
        public static WorkflowDesignerContractRegistry Instance { get; set; }

        public WorkflowDesignerInfo Info { get; set; }
    }

    public class WorkflowDesignerInfo
    {
        /// <summary>The studio's theme name ("Light" or "Dark").</summary>
        public string CurrentTheme { get; set; }
    }
}
