/*
 * Wraps a workbook so a caller can release it through IDisposable; the workbook is disposed on the
 * first explicit Dispose call.
 */
using System;
using UiPath.Excel.Activities.API.Models;

namespace UiPath.Excel.Activities.API;

internal class WorkHandle : IWorkHandle
{
    private readonly Excel.Workbook _workbook;
    private bool _disposed;

    internal Excel.Workbook Workbook => _workbook;

    internal WorkHandle(Excel.Workbook wb)
    {
        _workbook = wb;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        // The finalizer passes false, so the workbook is disposed only from Dispose; the _disposed
        // flag turns repeated calls into no-ops.
        if (disposing)
        {
            _workbook.Dispose();
        }

        _disposed = true;
    }

    ~WorkHandle()
    {
        Dispose(false);
    }
}
