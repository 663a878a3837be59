/*
 * Exposes a COM object from this session to another process by marshaling its IUnknown into a byte
 * blob, which is sent as base64. TryMarshalData finds or creates the object through GetObject,
 * marshals it, and keeps one reference on the interface pointer for each result it hands out.
 * Release drops one such reference when the client is done with it. The shared _pendingReleases
 * map ties the two methods together, so each Release must follow a matching TryMarshalData.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;
using UiPath.CoreIpc;

namespace UiPath.MainSessionServer.Shared
{
    /// <summary>
    /// Contains the basic implementation for returning marshaled data.
    /// </summary>
    public class BasicCOMProxyMainSessionServer : IMainSessionService
    {
        /// <summary>
        /// Counts how many marshaled results are still outstanding for each interface pointer. Both
        /// methods lock on it before reading or changing it.
        /// </summary>
        private readonly Dictionary<IntPtr, int> _pendingReleases = new Dictionary<IntPtr, int>();

        /// <summary>
        /// Prefers a running instance registered for the prog ID. Any failure there is only traced,
        /// and then a new instance is created. A prog ID with no type raises ArgumentException.
        /// </summary>
        protected virtual object GetObject(string marshalInfo)
        {
            try
            {
                return COMHelpers.GetActiveObject(marshalInfo);
            }
            catch (Exception e)
            {
                Trace.TraceWarning(e.ToString());
            }

            //fallback to creating a new COM object
            var type = Type.GetTypeFromProgID(marshalInfo);
            if (type == null)
            {
                throw new ArgumentException($"Invalid progID: '{marshalInfo}'");
            }
            return Activator.CreateInstance(type);
        }

        public Task<MarshalResult> TryMarshalData(string marshalInfo)
        {
            object comObject = null;
            IntPtr pUnk = IntPtr.Zero;
            IStream stream = null;
            try
            {
                // get the actual active COM object for the marshalInfo
                comObject = GetObject(marshalInfo);
                // On success this reference outlives the method; it is the reference the client
                // later drops through Release.
                pUnk = Marshal.GetIUnknownForObject(comObject);

                stream = COMHelpers.CreateStreamOnHGlobal(IntPtr.Zero, fDeleteOnRelease: true);
                COMHelpers.CoMarshalInterface(stream, ref COMHelpers.IID_IUnknown, pUnk, COMHelpers.MSHCTX_LOCAL, IntPtr.Zero, COMHelpers.MSHLFLAGS_NORMAL);
                uint objectSize = 0;
                COMHelpers.CoGetMarshalSizeMax(ref objectSize, COMHelpers.IID_IUnknown, pUnk, COMHelpers.MSHCTX_LOCAL, IntPtr.Zero, COMHelpers.MSHLFLAGS_NORMAL);
                // Marshaling leaves the stream positioned after the data, so it is rewound before
                // the bytes are read back.
                stream.Seek(0, (int)System.IO.SeekOrigin.Begin, IntPtr.Zero);
                var marshaledData = new byte[objectSize];
                stream.Read(marshaledData, (int)objectSize, IntPtr.Zero);
                // freed by the client
                lock (_pendingReleases)
                {
                    // A missing key leaves count at 0, so the first marshal of a pointer stores 1
                    // and a second one stores 2.
                    _pendingReleases.TryGetValue(pUnk, out var count);
                    _pendingReleases[pUnk] = count + 1;
                }
                return Task.FromResult(new MarshalResult(Convert.ToBase64String(marshaledData), pUnk));
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                // On failure no result reaches the client, so the reference taken above is dropped
                // here.
                if (pUnk != IntPtr.Zero)
                {
                    Marshal.Release(pUnk);
                }
                throw;
            }
            finally
            {
                // Releasing the stream frees its memory because it was created with
                // fDeleteOnRelease. The object's managed wrapper is released on both paths, while
                // the reference held through pUnk keeps the object alive.
                if (stream != null)
                {
                    _ = Marshal.ReleaseComObject(stream);
                }
                if (comObject != null)
                {
                    _ = Marshal.ReleaseComObject(comObject);
                }
            }
        }

        public Task<bool> Release(IntPtr releasePtr)
        {
            lock (_pendingReleases)
            {
                // Pointers that were never handed out, or are already fully released, are left
                // untouched and report false.
                if (!_pendingReleases.TryGetValue(releasePtr, out var count))
                {
                    return Task.FromResult(false);
                }
                // With a count of 2, one call leaves 1 and the next removes the entry, so each
                // result releases one reference.
                if (count <= 1)
                {
                    _pendingReleases.Remove(releasePtr);
                }
                else
                {
                    _pendingReleases[releasePtr] = count - 1;
                }
            }
            Marshal.Release(releasePtr);
            return Task.FromResult(true);
        }
    }
}
