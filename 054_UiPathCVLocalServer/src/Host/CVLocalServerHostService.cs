/*
 * Concrete IPC host service; every member comes from its base class.
 */
using UiPath.CVLocalServer.Core;

namespace UiPath.CVLocalServer.Host;

internal class CVLocalServerHostService : HostServiceWithRefContext
{
}
