/*
 * Application wrapper whose disposal returns a shared reference count instead of releasing the COM
 * object itself.
 */
using UiPath.Shared;
using UiPath.Shared.Desktop;

namespace UiPath.Word.Windows.Utilities
{
    internal sealed class WordComRefCountWrapper : WordComWrapper
    {
        private readonly IRefCountManager _refCountManager;

        public WordComRefCountWrapper(Microsoft.Office.Interop.Word.Application application,
                                      IRefCountManager refCountManager)
            : base(application)
        {
            _refCountManager = refCountManager;
        }

        /// <summary>
        /// Does not call the base Dispose, so ComApp is never released here. Release receives 3000,
        /// and nothing is released at all when DisableComRelease is set; once the wrapper is marked
        /// disposed, later calls return at once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // release referenced object
            if (!DisableComRelease)
            {
                _refCountManager.Release(3000);
            }

            _disposed = true;
        }
    }
}
