/*
 * IFileSystemOperations.IsEditingAllowed returns a sequence of these results. The class puts
 * settable properties behind the interface's read-only ones, so the caller can fill in the allowed
 * flag, the reason and the control description.
 */
namespace UiPath.Studio.Contracts.Desktop
{
    public interface IIsEditingAllowedResult
    {
        ActionControlDescription BeginEditControlDescription { get; }
        bool IsEditingAllowed { get; }
        string Reason { get; }
    }

    public class IsEditingAllowedResult : IIsEditingAllowedResult
    {
        public ActionControlDescription BeginEditControlDescription { get; set; }
        public bool IsEditingAllowed { get; set; }
        public string Reason { get; set; }
    }
}
