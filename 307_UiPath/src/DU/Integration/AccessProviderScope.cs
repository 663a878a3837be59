/*
 * Holds scope names that are passed as strings. The combined scope joins both names with a single
 * space, giving "Orchestrator AiFabric".
 */
namespace UiPath.DU.Integration
{
    internal static class AccessProviderScope
    {
        public const string OrchestratorScope = "Orchestrator";
        public const string AiFabricScope = "AiFabric";
        public const string OrchestratorAndAIFabricScope = 
            OrchestratorScope + " " + AiFabricScope;
    }
}
