/*
 * The HTTP verbs that can be chosen for a call to the Orchestrator API.
 */
namespace UiPath.Core.Activities
{
    public enum OrchestratorAPIHttpMethods
    {
        GET,
        POST,
        PUT,
        PATCH,
        DELETE
    }
}
