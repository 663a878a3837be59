namespace UiPath.Studio.TMHApi.DataContracts
{
    using System;
    using UiPath.Studio.TMHApi.Models;

    public class ServerInfoResponse
    {
        public string Version { get; set; }
    }

    public static class ServerInfoMappings
    {
        public static ServerInfo ToServerInfo(this ServerInfoResponse source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            return new ServerInfo { Version = source.Version };
        }
    }
}
