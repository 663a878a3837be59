/*
 * Static entry point that forwards service lookups by type to the shared resolver instance held in
 * Configuration.
 */
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Contracts
{
    public static class SemanticRuntimeServiceResolver
    {
        public static T Get<T>()
            where T : class
            => Configuration.SemanticRuntimeServiceResolver.Instance.Get<T>();

        internal static IServiceResolver Instance => Configuration.SemanticRuntimeServiceResolver.Instance;
    }
}
