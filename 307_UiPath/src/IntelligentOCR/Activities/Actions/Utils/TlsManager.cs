/*
 * Adjusts the process-wide ServicePointManager protocol set. TLS 1.1 and 1.2 are added to whatever
 * is already enabled, then TLS 1.0 is removed, and any failure is only traced.
 */
using System;
using System.Diagnostics;
using System.Net;

namespace UiPath.IntelligentOCR.Activities.Actions.Utils
{
    internal static class TlsManager
    {
        public static void SetRequiredTlsVersion()
        {
            try
            {
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                ServicePointManager.SecurityProtocol &= ~SecurityProtocolType.Tls;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
        }
    }
}
