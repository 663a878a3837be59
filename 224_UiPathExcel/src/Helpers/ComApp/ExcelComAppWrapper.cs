using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel.Helpers.ComApp
{
    /// <summary>
    /// Holds an Excel application handed out by a manager; disposing it releases this holder's COM
    /// reference.
    /// </summary>
    public class ExcelComAppWrapper : IDisposable
    {
        private bool _disposed;

        public ExcelComAppWrapper(Application comObj)
        {
            ComObj = comObj;
        }

        public Application ComObj { get; }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && ComObj != null && Marshal.IsComObject(ComObj))
            {
                Marshal.ReleaseComObject(ComObj);
            }
        }
    }

    /// <summary>
    /// An application that its owner (a running instance found by the caller, the design-time
    /// wrapper) keeps: disposing leaves it alone.
    /// </summary>
    internal sealed class NoDisposeExcelComAppWrapper : ExcelComAppWrapper
    {
        public NoDisposeExcelComAppWrapper(Application comObj) : base(comObj)
        {
        }

        protected override void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// An application shared through a reference-counting manager: disposing hands the use back to
    /// the manager, which closes the application once nobody uses it and the cache period is over.
    /// </summary>
    internal sealed class RefCountExcelComAppWrapper : ExcelComAppWrapper
    {
        private readonly Shared.IRefCountManager _manager;
        private readonly int _releaseDelay;

        public RefCountExcelComAppWrapper(Application comObj, Shared.IRefCountManager manager, int releaseDelay) : base(comObj)
        {
            _manager = manager;
            _releaseDelay = releaseDelay;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _manager.Release(_releaseDelay);
            }
        }
    }
}
