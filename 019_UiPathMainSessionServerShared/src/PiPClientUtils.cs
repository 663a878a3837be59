/*
 * Client side: asks a named-pipe server in another process for a marshaled COM object and turns
 * the bytes back into a typed object usable here. Proxies are cached per server name in a static
 * map, so each pipe client and its timeout are set up only on first use. After unmarshaling, the
 * server is told to drop the reference it kept for this result.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Collections.Generic;
using UiPath.CoreIpc.NamedPipe;

namespace UiPath.MainSessionServer.Shared
{
    public static class PiPClientUtils
    {
        public const int DefaultTimeoutMs = 10000;
        /// <summary>
        /// Entries are added and never removed. The timeout given on the first call for a name
        /// applies to all later calls for that name.
        /// </summary>
        private static Dictionary<string, IMainSessionService> _serviceMapping = new Dictionary<string, IMainSessionService>();

        public static object GetMainSessionCOM(string serverName, string marshalInfo, Type appClass, int timeoutMs = DefaultTimeoutMs)
        {
            IStream stream = null;
            IntPtr pUnk = IntPtr.Zero;
            
            try
            {
                IMainSessionService service = GetOrCreateMainSessionServiceProxy(serverName, timeoutMs);
                
                // Blocks the calling thread until the server replies or the request timeout
                // expires.
                MarshalResult marshaledObject = service.TryMarshalData(marshalInfo).GetAwaiter().GetResult();


                var rawData = Convert.FromBase64String(marshaledObject.MarshalData);
                IntPtr pData = Marshal.AllocHGlobal(rawData.Length);

                Marshal.Copy(rawData, 0, pData, rawData.Length);
                // The stream takes ownership of the copied memory and frees it when the stream is
                // released in finally.
                stream = COMHelpers.CreateStreamOnHGlobal(pData, fDeleteOnRelease: true);

                stream.Seek(0, (int)System.IO.SeekOrigin.Begin, IntPtr.Zero);
                pUnk = COMHelpers.CoUnmarshalInterface(stream, ref COMHelpers.IID_IUnknown);

                // The runtime wrapper holds its own reference, so the unmarshaled pointer can be
                // released in finally without losing the object.
                object remoteObj = Marshal.GetTypedObjectForIUnknown(pUnk, appClass);

                // This runs only after unmarshaling, so the server's reference keeps the object
                // alive until the client holds its own.
                service.Release(marshaledObject.ReleasePtr);
                return remoteObj;
            }
            finally
            {
                if (pUnk != IntPtr.Zero)
                {
                    Marshal.Release(pUnk);
                }

                if (stream != null)
                {
                    _ = Marshal.ReleaseComObject(stream);
                }
            }
        }

        public static IMainSessionService GetOrCreateMainSessionServiceProxy(string serverName, int timeoutMs = DefaultTimeoutMs)
        {
            if (!_serviceMapping.ContainsKey(serverName))
            {
                var service = new NamedPipeClientBuilder<IMainSessionService>(NamedPipeHelper.GetServerPipeName(serverName))
                    .RequestTimeout(TimeSpan.FromMilliseconds(timeoutMs))
                    .Build();
                _serviceMapping[serverName] = service;
            }
            return _serviceMapping[serverName];
        }

        public static bool TryGetMainSessionServiceProxy(string serverName, out IMainSessionService service)
        {
            service = null;
            if (!_serviceMapping.ContainsKey(serverName)) return false;

            service = _serviceMapping[serverName];
            return true;
        }
    }
}
