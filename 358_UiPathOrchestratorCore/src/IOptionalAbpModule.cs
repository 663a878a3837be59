/*
 * Lets an ABP module report whether it is enabled.
 */
namespace UiPath.Orchestrator.Core
{
    public interface IOptionalAbpModule
    {
        bool ModuleEnabled { get; }
    }
}
