/*
 * Names the three packager commands: Analyze, Publish and PublishOnly.
 */
namespace UiPath.RemoteAgent.Packager.Models;

public enum PackagerCommandType
{
    Analyze,
    Publish,
    PublishOnly,
}
