// Stand-in for the robot service's remote-control request: where the tunnel to the viewer is and
// whether the viewer may only watch. The robot service fills it in from the server's request.
using System;

namespace UiPath.Service.Api
{
    public class RemoteControlOptions
    {
        public Uri TunnelUri { get; set; }

        public bool ViewOnly { get; set; }
    }
}
