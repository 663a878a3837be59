/*
 * Generic envelope for node-to-node messages, holding the sending node name and a payload. Its
 * timestamp is taken from Abp Clock.Now when the object is constructed.
 */
using System;
using Abp.Timing;

namespace UiPath.Core.Coordination
{
    public class CoordinationMessage<T>
    {
        public DateTime MessageTime { get; }
        public string Node { get; set; }
        public T Payload { get; set; }

        public CoordinationMessage()
        {
            MessageTime = Clock.Now;
        }
    }
}
