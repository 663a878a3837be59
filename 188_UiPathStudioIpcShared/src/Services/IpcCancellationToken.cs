using System;

namespace UiPath.Studio.Ipc.Shared.Services
{
    [Serializable]
    public sealed class IpcCancellationToken
    {
        public const string NoneTokenId = "NoneTokenId";
        /// <summary>
        /// Sources compare by Id, so any token with NoneTokenId (this one or a copy received over
        /// IPC) means no cancellation.
        /// </summary>
        public static readonly IpcCancellationToken None = new IpcCancellationToken(){Id = NoneTokenId};
        public string Id { get; set; }
    }
}
