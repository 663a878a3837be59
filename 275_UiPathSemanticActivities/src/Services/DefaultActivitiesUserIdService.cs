/*
 * Returns the same fixed id on every call, does no startup work, and never reports a first run.
 */
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Services
{
    internal class DefaultActivitiesUserIdService : IUserIdService
    {
        public Task InitializeAsync() => Task.CompletedTask;

        public string GetId() => "#####-SEMA-ACTIVITIES-######";

        public bool IsFirstRun() => false;
    }
}
