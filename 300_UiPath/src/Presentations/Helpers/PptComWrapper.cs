using System;
using System.Runtime.InteropServices;
using Pptx = Microsoft.Office.Interop.PowerPoint;
using UiPath.Shared;
using UiPath.Shared.Desktop;

namespace UiPath.Presentations.Helpers
{
    /// <summary>
    /// Wraps a COM interface handling its releasing.
    /// </summary>
    internal class PptComWrapper : IDisposable
    {
        /// <summary>
        /// Shared with the subclass so that a second Dispose call does nothing.
        /// </summary>
        protected bool _disposed = false;

        public Microsoft.Office.Interop.PowerPoint.Application ComApp { get; }

        /// <summary>
        /// Whether releasing the Com application on disposing this class is disabled.
        /// </summary>
        public bool DisableComRelease { get; set; }

        public PptComWrapper(Pptx.Application application)
        {
            ComApp = application;
        }

        /// <summary>
        /// Releases the reference to the instance of PowerPoint application.
        /// </summary>
        public void Dispose()
        {
            // Dispose of unmanaged resource.
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            // COM release happens only on an explicit Dispose, with a non-null application, and
            // only when release is not disabled.
            if (disposing && ComApp != null && !DisableComRelease)
            {
                _ = Marshal.ReleaseComObject(ComApp);
            }
            _disposed = true;
        }
    }

    /// <summary>
    /// Wraps a ref counted COM interface, taking care of its disposal.
    /// </summary>
    internal sealed class PptComRefCountWrapper : PptComWrapper
    {
        private readonly IRefCountManager _refCountManager;

        public PptComRefCountWrapper(Pptx.Application application, IRefCountManager refCountManager) : base(application)
        {
            _refCountManager = refCountManager;
        }

        /// <summary>
        /// Does not call the base method, so ComApp is never passed to ReleaseComObject here. The
        /// release goes through the reference count manager instead.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            // With release disabled, this wrapper's count is never released, and the manager
            // cannot reach its last release.
            if (!DisableComRelease)
            {
                _refCountManager.Release(3000);
            }
            _disposed = true;
        }
    }
}
