using System;
using System.Collections.Generic;

namespace UiPath.Studio.Ipc.Shared.Models
{
    /// <summary>
    /// What a helper process is told to host: per endpoint, the assembly-qualified name of the
    /// service implementation.
    /// </summary>
    [Serializable]
    public class InitializeMultiServiceProcessArgs
    {
        public Dictionary<string, string> Services { get; set; } = new Dictionary<string, string>();
    }
}
