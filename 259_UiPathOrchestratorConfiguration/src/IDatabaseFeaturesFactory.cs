/*
 * Creates database feature descriptions for a named connection.
 */
namespace UiPath.Orchestrator.Configuration
{
    public interface IDatabaseFeaturesFactory
    {
        IDatabaseFeatures Create(string connectionName);
    }
}
