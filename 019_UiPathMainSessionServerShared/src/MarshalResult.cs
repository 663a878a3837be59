/*
 * Immutable reply of TryMarshalData: the base64 marshal bytes, plus the server-side pointer that
 * the client passes back to Release.
 */
using System;

namespace UiPath.MainSessionServer.Shared
{
    public class MarshalResult
    {
        public MarshalResult(string marshalData, IntPtr releasePtr)
        {
            MarshalData = marshalData;
            ReleasePtr = releasePtr;
        }

        public string MarshalData { get; }
        public IntPtr ReleasePtr { get; }
    }
}
