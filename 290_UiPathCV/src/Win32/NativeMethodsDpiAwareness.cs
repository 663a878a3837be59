/*
 * Wraps three user32 thread DPI functions, looked up at run time so this class still loads where
 * they are absent. The static constructor binds them to delegates once; a failure is traced and
 * leaves the unbound fields null. TryGetAwareness and TrySetAwareness then return false.
 * TrySetAwareness tries each candidate context for the requested awareness in turn. It accepts a
 * context only when reading the awareness back matches the request.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UiPath.CV.Services;

namespace UiPath.CV.Win32
{
    internal static class NativeMethodsDpiAwareness
    {
        private static readonly GetThreadDpiAwarenessContext s_getDpiFunction;
        private static readonly SetThreadDpiAwarenessContext s_setDpiFunction;
        private static readonly GetAwarenessFromDpiAwarenessContext s_getAwarenessFunction;

        static NativeMethodsDpiAwareness()
        {
            try
            {
                var hDll = NativeMethods.LoadLibrary( "user32.dll" );
                var getDpiPtr = NativeMethods.GetProcAddress( hDll, "GetThreadDpiAwarenessContext" );
                var setDpiPtr = NativeMethods.GetProcAddress( hDll, "SetThreadDpiAwarenessContext" );
                var getAwarenessPtr = NativeMethods.GetProcAddress( hDll, "GetAwarenessFromDpiAwarenessContext" );

                // GetDelegateForFunctionPointer throws on a zero pointer. A missing export stops
                // binding at that point, so earlier delegates may be set while later ones stay
                // null.
                s_getDpiFunction = Marshal
                    .GetDelegateForFunctionPointer<GetThreadDpiAwarenessContext>( getDpiPtr );
                s_setDpiFunction = Marshal
                    .GetDelegateForFunctionPointer<SetThreadDpiAwarenessContext>( setDpiPtr );
                s_getAwarenessFunction = Marshal
                    .GetDelegateForFunctionPointer<GetAwarenessFromDpiAwarenessContext>( getAwarenessPtr );
            }
            catch( Exception e )
            {
                e.Trace();
            }
        }

        public static bool TryGetAwareness( out DpiAwareness awareness )
        {
            // Invalid is what callers get whenever reading fails, including when either delegate
            // is null.
            awareness = DpiAwareness.Invalid;

            try
            {
                if( s_getDpiFunction != null && s_getAwarenessFunction != null )
                {
                    // The context is passed straight into the conversion function, so both
                    // delegates must be bound.
                    DpiAwarenessContext context = s_getDpiFunction();
                    awareness = s_getAwarenessFunction( context );
                    return true;
                }
            }
            catch( Exception e )
            {
                e.Trace();
            }

            return false;
        }

        public static bool TrySetAwareness( DpiAwareness awareness )
        {
            if( !TryGetAwareness( out var currentAwareness ) )
            {
                return false;
            }

            // Already at the target awareness, so the set function is not called at all.
            if( currentAwareness == awareness )
            {
                return true;
            }

            if( s_setDpiFunction == null )
            {
                return false;
            }

            // For per-monitor awareness, V2 is tried first; if the read-back still differs, V1 is
            // tried. An awareness with no case here, such as Invalid, yields no contexts and ends
            // in false. An exception from one attempt is traced and the next context is still
            // tried.
            foreach( DpiAwarenessContext context in GetContext( awareness ) )
            {
                try
                {
                    s_setDpiFunction( context );
                    if( TryGetAwareness( out var newAwareness ) && awareness == newAwareness )
                    {
                        return true;
                    }
                }
                catch( Exception e )
                {
                    e.Trace();
                }
            }

            return false;
        }

        private static IEnumerable<DpiAwarenessContext> GetContext( DpiAwareness awareness )
        {
            if( awareness == DpiAwareness.PerMonitorAware )
            {
                yield return DpiAwarenessContext.PerMonitorAwareV2;
                yield return DpiAwarenessContext.PerMonitorAware;
            }
            else if( awareness == DpiAwareness.SystemAware )
            {
                yield return DpiAwarenessContext.SystemAware;
            }
            else if( awareness == DpiAwareness.Unaware )
            {
                yield return DpiAwarenessContext.Unaware;
            }
        }

        /// <summary>
        /// These numbers match the predefined pseudo-handle values Windows uses for its DPI
        /// awareness contexts, which is why they are negative.
        /// </summary>
        private enum DpiAwarenessContext
        {
            Default = 0,
            Unaware = -1,
            SystemAware = -2,
            PerMonitorAware = -3,
            PerMonitorAwareV2 = -4
        }

        private delegate DpiAwarenessContext GetThreadDpiAwarenessContext();

        private delegate DpiAwarenessContext SetThreadDpiAwarenessContext( DpiAwarenessContext context );

        /// <summary>
        /// The native result is returned directly as DpiAwareness, so that enum's values must line
        /// up with the Windows awareness values.
        /// </summary>
        private delegate DpiAwareness GetAwarenessFromDpiAwarenessContext( DpiAwarenessContext context );
    }
}
