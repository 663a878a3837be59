using System;

namespace EldaLio.VncSdk
{
    /// <summary>
    /// The annotation manager of a Server or Viewer; its owner supplies the native pointer.
    /// </summary>
    [CLSCompliant(true)]
    public abstract class AnnotationManager
    {
        internal abstract IntPtr GetNativePtr();

        internal void DisposeCallbackRefs() {}

        static AnnotationManager()
        {
            Library.Load();
        }
    }
}
