using System;

namespace UiPath.Studio.Ipc.Shared.Services
{
    [Serializable]
    public sealed class IpcCancellationToken
    {
        public const string NoneTokenId = "NoneTokenId";
        /// <summary>
        /// Sources compare by reference, so only this instance means no cancellation.
        /// </summary>
        public static readonly IpcCancellationToken None = new IpcCancellationToken(){Id = NoneTokenId};
        public string Id { get; set; }
    }
}
