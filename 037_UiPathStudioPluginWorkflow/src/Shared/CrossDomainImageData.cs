/*
 * Serializable pair of a byte array and the handle of a runtime type.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Shared
{
    [Serializable]
    public class CrossDomainImageData
    {
        public byte[] Data { get; set; }

        public RuntimeTypeHandle TypeHandle { get; set; }
    }
}
