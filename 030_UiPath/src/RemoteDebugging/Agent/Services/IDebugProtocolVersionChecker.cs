/*
 * Picks a protocol version acceptable to both lists, or null when none matches.
 */
namespace UiPath.RemoteDebugging.Agent.Services;

public interface IDebugProtocolVersionChecker
{
    Version? GetCompatibleVersion(IEnumerable<string> versions, IEnumerable<string> requiredVersions);
}
