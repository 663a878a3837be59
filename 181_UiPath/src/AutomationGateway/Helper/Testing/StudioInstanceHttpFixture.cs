/*
 * Disposable test fixture that starts a Studio process pointed at a local gateway URL and kills it
 * on disposal. The constructor reads the virtual executable path, URL and command template, so a
 * derived class changes the launch by overriding them. When the path is blank, no client or
 * process is created and ProcessWasStarted stays false.
 */
using System;
using System.Diagnostics;
using UiPath.AutomationGateway.Helper.GatewayClient;
using UiPath.AutomationGateway.Helper.Utils;

namespace UiPath.AutomationGateway.Helper.Testing
{
    public abstract class StudioInstanceHttpFixture : IDisposable
    {
        private readonly Process _studioProcess;
        protected virtual string StudioExePath => StudioExeHelper.GetDefinedStudioExePath();

        protected IGatewayClient Client { get; }

        protected virtual string AutomationGatewayUrl { get; } = "http://localhost:666";
        protected virtual string StudioCommandLineParametersTemplate { get; } = "automation start --url {0}";

        public bool ProcessWasStarted { get; }

        protected StudioInstanceHttpFixture()
        {
            var studioExePath = StudioExePath;
            if (!string.IsNullOrWhiteSpace(studioExePath))
            {
                Client = new HttpGatewayClient(AutomationGatewayUrl);

                var studioCommand = string.Format(StudioCommandLineParametersTemplate, AutomationGatewayUrl);
                _studioProcess = Process.Start(studioExePath, studioCommand);
                ProcessWasStarted = true;
            }
        }

        public void Dispose()
        {
            // Does nothing when no process was started.
            _studioProcess?.Kill();
        }
    }
}
