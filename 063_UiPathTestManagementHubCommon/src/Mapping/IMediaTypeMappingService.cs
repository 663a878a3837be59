/*
 * Try-pattern lookup from a file name to a media type.
 */
namespace UiPath.TestManagementHub.Common.Mapping;

public interface IMediaTypeMappingService
{
    bool TryMap(string fileName, out string mediaType);
}
