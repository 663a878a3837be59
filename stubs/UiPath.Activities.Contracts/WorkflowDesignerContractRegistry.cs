// Stand-in for the activities contracts: the registry through which the studio's designer hands its
// information (such as the current theme name) to activity designers. The studio registers its
// designer's contract; the registry's instance then gives that contract's information.
namespace UiPath.Activities.Contracts
{
    public class WorkflowDesignerContractRegistry
    {
        public static WorkflowDesignerContractRegistry Instance { get; set; }

        public IWorkflowDesignerInfo Info { get; set; }

        /// <summary>Publishes the studio designer's contract: Instance gives its information from now on.</summary>
        public static void Register(IWorkflowDesignerContract contract) =>
            Instance = new WorkflowDesignerContractRegistry { Info = contract?.Info };
    }

    /// <summary>What the studio's designer hands to activity designers.</summary>
    public interface IWorkflowDesignerContract
    {
        IWorkflowDesignerInfo Info { get; }
    }

    /// <summary>The studio designer's information that activity designers read.</summary>
    public interface IWorkflowDesignerInfo
    {
        /// <summary>The studio's theme name ("Light" or "Dark").</summary>
        string CurrentTheme { get; }
    }

    public class WorkflowDesignerInfo : IWorkflowDesignerInfo
    {
        /// <summary>The studio's theme name ("Light" or "Dark").</summary>
        public string CurrentTheme { get; set; }
    }
}
