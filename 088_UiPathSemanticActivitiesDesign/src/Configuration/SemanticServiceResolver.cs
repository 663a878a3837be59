/*
 * Gives design code access to the shared service resolver, with runtime and design-time
 * registrations added first.
 */
using UiPath.UIAutomationNext.Activities.Design.Services;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Design.Configuration
{
	internal class SemanticServiceResolver
	{
		public static IServiceResolver Instance => ServiceResolver.Instance;

		public static T Get<T>() where T : class => Instance.Get<T>();

		/// <summary>
		/// Runs before the first Instance or Get call; runtime services register before design
		/// ones.
		/// </summary>
		static SemanticServiceResolver()
		{
			ServiceResolver.Register(UiPath.Semantic.Activities.Configuration.ServiceRegistry.Register);
            ServiceResolver.Register(ServiceRegistry.Register);
        }
	}
}
