/*
 * Values for a save-as message box request: a title, the desired file description and filter, and
 * the resulting path. All of them are null by default.
 */
namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public class SerializableSaveAsMessageBoxRequest : MarshalByRefServiceBase
    {
        /// <summary>
        /// Title of Pop up
        /// </summary>
        public string Title { get; set; } = default(string);

        public string DesiredFileDescription { get; set; } = default(string);
        public string DesiredFileFilter { get; set; } = default(string);
        public string ResultingPath { get; set; } = default(string);
    }
}
