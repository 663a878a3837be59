/*
 * Test fixture that launches Studio in the Business profile and exposes shell, workflow and
 * business clients bound to the base gateway client.
 */
using UiPath.AutomationGateway.Helper.Clients;
using UiPath.AutomationGateway.Helper.Utils;

namespace UiPath.AutomationGateway.Helper.Testing
{
    public class StudioBusinessProfileHttpFixture : StudioInstanceHttpFixture
    {
        private const string StartInBusinessModeArguments = "--profile Business";

        /// <summary>
        /// The doubled braces leave '{0}' in place for the gateway URL. Initializers run before the
        /// base constructor, which already sees this template when it launches Studio.
        /// </summary>
        protected override string StudioCommandLineParametersTemplate { get; } =
            $"{StartInBusinessModeArguments} automation start --url {{0}}";

        public SimpleShellClient Shell { get; }

        public SimplePluginWorkflowClient Workflow { get; }

        public SimpleBusinessProfileClient Business { get; }

        public StudioBusinessProfileHttpFixture()
        {
            Shell = new SimpleShellClient(Client);
            Workflow = new SimplePluginWorkflowClient(Client);
            Business = new SimpleBusinessProfileClient(Client);
        }
    }
}
