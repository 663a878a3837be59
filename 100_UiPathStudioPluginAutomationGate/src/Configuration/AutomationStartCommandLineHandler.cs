/*
 * Handles the automation start command: the handler answers the "automation" selector and receives
 * the parsed start options. Execute passes the parsed URL to the singleton gateway service's Start
 * and returns a completed success result.
 */
using System.Threading.Tasks;
using UiPath.Studio.App.CommandLine;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.AutomationGateway.Services;

namespace UiPath.Studio.Plugin.AutomationGateway.Configuration
{
    // The handler for the "automation start" command-line arguments
    internal sealed class AutomationStartCommandLineHandler : BaseCommandLineHandler<CommandLineAutomationStartOptions>,
        IAutomationStartCommandLineHandler
    {
        private readonly IAutomationGatewayService _automationService;

        /// <summary>
        /// The selector groups commands under "automation"; the "start" verb comes from the options
        /// type's Verb attribute.
        /// </summary>
        public override string Selector => AutomationCli.MainSelector;

        public AutomationStartCommandLineHandler(IAutomationGatewayService automationService)
        {
            _automationService = automationService;
        }

        protected override Task<ICommandLineExecuteResult> Execute(CommandLineAutomationStartOptions args, ICommandLineExecutionContext executionContext)
        {
            // Start runs synchronously, so success is reported only after it returns, and an
            // exception from Start propagates instead of yielding a result.
            _automationService.Start(args.Uri);
            return Task.FromResult(CommandLineExecuteResult.Success);
        }

        protected override CommandLineAutomationStartOptions GetExampleArguments()
        {
            return null;
        }
    }
}
