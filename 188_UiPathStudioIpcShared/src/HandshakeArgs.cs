using System;

namespace UiPath.Studio.Ipc.Shared
{
    /// <summary>
    /// What a client tells the server when it connects; the parent process id is set only when the
    /// client started the server and owns it.
    /// </summary>
    [Serializable]
    public class HandshakeArgs
    {
        public string ClientFriendlyName { get; set; }

        public int? ParentProcessId { get; set; }
    }
}
