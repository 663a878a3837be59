/*
 * Supplies test automation settings with debug trace overrides applied, rebuilding them on every
 * read.
 */
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.TestSupport;

namespace UiPath.Orchestrator.TestAutomation.DataAccess
{
    public class TestAutomationTestingConfig : IOptions<TestAutomationConfig>
    {
        private readonly ISettingsProvider _settingsProvider;
        private readonly IDebugTraceValues _debugTraceValues;

        public TestAutomationTestingConfig(ISettingsProvider settingsProvider, IDebugTraceValues debugTraceValues)
        {
            _settingsProvider = settingsProvider;
            _debugTraceValues = debugTraceValues;
        }

        /// <summary>
        /// Each access builds a new config, so changed settings or debug values show up on the next
        /// read and callers never share one mutable instance.
        /// </summary>
        public TestAutomationConfig Value => TestAutomationConfig.FromDebugValues(_settingsProvider, _debugTraceValues);

    }
}
