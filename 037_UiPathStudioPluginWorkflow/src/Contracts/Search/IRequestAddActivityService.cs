using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Search
{
    /// <summary>
    /// A designer's service that lets the user pick an activity to add at the place given.
    /// </summary>
    public interface IRequestAddActivityService
    {
        Task AddActivity(ActivitySearchContext searchContext);
    }
}
