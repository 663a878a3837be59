/*
 * Stores data mapper configurations per type and optional key; ClearConfiguration also returns a
 * DataMapperConfiguration.
 */
namespace System.Activities.ViewModels.Interfaces;

public interface IDataMapperConfigurationService
{
    void RegisterConfiguration(DataMapperConfiguration configuration, Type type, string key = null);
    DataMapperConfiguration ClearConfiguration(Type type, string key = null);

    DataMapperConfiguration GetConfiguration(Type type, string key = null);
}
