using System;

namespace EldaLio.VncSdk
{
    /// <summary>
    /// The display manager of a Server or Viewer; its owner supplies the native pointer.
    /// </summary>
    [CLSCompliant(true)]
    public abstract class DisplayManager
    {
        internal abstract IntPtr GetNativePtr();

        internal void DisposeCallbackRefs() {}

        static DisplayManager()
        {
            Library.Load();
        }
    }
}
