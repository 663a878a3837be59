using System.Threading.Tasks;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// The id of the current user, and whether this is the first run.
    /// </summary>
    internal interface IUserIdService
    {
        string GetId();

        bool IsFirstRun();

        /// <summary>Reads (or first makes) the id before it is asked for.</summary>
        Task InitializeAsync();
    }
}
