/*
 * Temporarily switches the calling thread's DPI awareness and restores the earlier value on
 * Dispose. After each switch it clears the private static screens cache inside the Windows Forms
 * Screen class through reflection. Screen.AllScreens then rebuilds the list under the current
 * awareness. IsValid is true only when the original awareness could be read and the switch was
 * attempted.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using UiPath.CV.Extensions;
using UiPath.CV.Win32;

namespace UiPath.CV.Services
{
    internal sealed class DpiAwarenessScope : IDpiAwarenessScope, IDisposable
    {
        private static readonly FieldInfo s_fieldAllScreens;
        private readonly DpiAwareness _originalAwareness;

        static DpiAwarenessScope()
        {
            // GetField returns null when no such field exists, and ResetScreens then does nothing.
            s_fieldAllScreens = typeof( Screen ).GetField( "screens", BindingFlags.Static | BindingFlags.NonPublic );
        }

        public DpiAwarenessScope( DpiAwareness awareness )
        {
            if( !NativeMethodsDpiAwareness.TryGetAwareness( out _originalAwareness ) )
            {
                return;
            }

            NativeMethodsDpiAwareness.TrySetAwareness( awareness );
            ResetScreens();
            IsValid = true;
        }

        public bool IsValid { get; }

        public Screen[] GetScreens()
        {
            return Screen.AllScreens;
        }

        public void Dispose()
        {
            NativeMethodsDpiAwareness.TrySetAwareness( _originalAwareness );
            ResetScreens();
        }

        private void ResetScreens()
        {
            // Setting the static field to null makes the next Screen.AllScreens call enumerate the
            // monitors again.
            s_fieldAllScreens?.SetValue( null, null );
        }
    }
}
