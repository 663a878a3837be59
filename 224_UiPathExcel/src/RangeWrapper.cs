using System;
using System.Runtime.InteropServices;
using OfficeInterop = Microsoft.Office.Interop.Excel;

namespace UiPath.Excel
{
    /// <summary>
    /// Owns a Range and the ListObject read from it, and releases both fully, once.
    /// </summary>
    public class RangeWrapper : IDisposable
    {
        private bool _disposedValue;

        internal OfficeInterop.Range Range { get; }
        internal OfficeInterop.ListObject ListObject { get; }

        internal RangeWrapper(OfficeInterop.Range srcRange)
        {
            Range = srcRange;
            // Read once here so that Dispose releases the same reference it holds.
            ListObject = Range.ListObject;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                // FinalReleaseComObject drops every reference on the wrapper, so any other holder
                // of the same object loses it too. The table is released before the range it came
                // from.
                if (ListObject != null && Marshal.IsComObject(ListObject))
                    Marshal.FinalReleaseComObject(ListObject);
                if (Range != null && Marshal.IsComObject(Range))
                    Marshal.FinalReleaseComObject(Range);

                // Repeated Dispose calls, or the finalizer after Dispose, do nothing.
                _disposedValue = true;
            }
        }

        ~RangeWrapper()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // After an explicit release the finalizer is not needed.
            GC.SuppressFinalize(this);
        }
    }
}
