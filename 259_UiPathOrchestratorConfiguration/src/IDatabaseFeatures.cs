/*
 * Reports which optional features a database supports.
 */
namespace UiPath.Orchestrator.Configuration
{
    public interface IDatabaseFeatures
    {
        bool DataMaskingSupported();
    }
}
