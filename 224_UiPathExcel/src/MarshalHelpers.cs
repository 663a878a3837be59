/*
 * Helpers for COM interop: releasing a runtime callable wrapper and nulling the caller's
 * reference, and retrying an action when Excel rejects a call with one of the listed transient
 * HRESULTs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace UiPath.Excel
{
    /// <summary>
    /// Extension methods class for working with COM objects
    /// </summary>
    internal static class MarshalHelpers
    {
        /// <summary>
        /// A null reference is a no-op, and a non-COM object is only cleared; the ref parameter
        /// lets the caller's variable end up null.
        /// </summary>
        public static void ReleaseAndClearComObject<T>(ref T o) where T : class
        {
            if (o == null)
            {
                return;
            }

            if (Marshal.IsComObject(o))
            {
                Marshal.ReleaseComObject(o);
            }

            o = null;
        }

        /// <summary>
        /// The set is built on first use and then shared.
        /// </summary>
        private static readonly Lazy<HashSet<int>> _wellKnownComRetires = new Lazy<HashSet<int>>(WellKnownComRetries);

        private static HashSet<int> WellKnownComRetries()
        {
            return new HashSet<int>()
            {
                -2146777998, // VBA_E_IGNORE
                -2147418111  // RPC_E_CALL_REJECTED
            };
        }

        /// <summary>
        /// Runs action up to repeat times. Only a listed HRESULT is retried, after sleeping delay
        /// milliseconds. Any other COMException, or a failure on the final attempt, is rethrown.
        /// With the defaults, three failures cost about 100 ms of sleep before the third exception
        /// escapes. A repeat of zero or less never runs the action.
        /// </summary>
        public static void Retry(Action action, int repeat = 3, int delay = 50)
        {
            for (var i = 0; i < repeat; i++)
            {              
                try
                {
                    action.Invoke();
                }
                catch(COMException ex)
                {
                    if (i == repeat - 1)
                    {
                        throw;
                    }

                    if (_wellKnownComRetires.Value.Contains(ex.HResult))
                    {
                        Thread.Sleep(delay);
                    }
                    else
                    {
                        throw;
                    }
                    continue;
                }
                // Reached only after a successful call, which ends the loop.
                break;
            }
        }
    }
}
