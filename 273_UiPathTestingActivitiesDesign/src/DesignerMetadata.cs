using System.Activities.Presentation.Metadata;
using UiPath.Studio.Activities.Api;

namespace UiPath.Testing.Activities.Design
{
    /// <summary>
    /// What the designer loads from the package: with its design API it sets the project language, the
    /// mocking of activities and the testing settings tab.
    /// </summary>
    public class DesignerMetadata : IRegisterMetadata
    {
        public void Register()
        {
        }

        public void Initialize(object api)
        {
            ProjectService.Initialize(api);
            if (api is IWorkflowDesignApi designApi)
            {
                MockingService.Initialize(designApi);
                Settings.Publish(designApi);
            }
        }
    }
}
