// Stand-in for the maker's settings library: the reader of the settings that the web program
// shows to anonymous callers (GET api/serverinfo/publicconfig). Written from part 231's callers only.
namespace UiPath.TestManagementHub.Configuration.Services
{
    public interface IPublicConfigurationReaderService
    {
        /// <summary>
        /// The value of the public setting with this key, or null where there is none.
        /// </summary>
        object GetConfig(string key);
    }
}
