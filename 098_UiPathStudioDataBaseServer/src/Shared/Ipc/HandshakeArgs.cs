/*
 * Payload of the handshake: the client's name and an optional process id.
 */
using System;

namespace UiPath.Studio.DataBaseServer.Shared.Ipc
{
    [Serializable]
    public class HandshakeArgs
    {
        public string ClientFriendlyName { get; set; }

        public int? ParentProcessId { get; set; }
    }
}
