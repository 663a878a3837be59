/*
 * Common base whose Enabled flag, publicly settable unlike subclass properties, every configurator
 * here assigns.
 */
namespace UiPath.Orchestrator.Security.Auth.Common.Configuration
{
    public abstract class AuthSettingsBase
    {
        public bool Enabled { get; set; }
    }
}
