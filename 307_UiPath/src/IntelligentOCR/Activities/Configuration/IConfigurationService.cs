/*
 * Generic getter and setter for one configuration object of type T.
 */
namespace UiPath.IntelligentOCR.Activities.Configuration
{
    internal interface IConfigurationService<T>
    {
        T GetConfiguration();
        void SetConfiguration(T configuration);
    }
}
