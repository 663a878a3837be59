/*
 * Provides the default Newtonsoft JSON serializer settings.
 */
namespace UiPath.TestManagementHub.Common.Serialization;

using Newtonsoft.Json;

public interface ISerializationSettings
{
    JsonSerializerSettings LoadDefaultSettings();
}
