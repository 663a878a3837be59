/*
 * Provides the COM plumbing for driving PowerPoint: converting between bool and MsoTriState,
 * releasing COM references, retrying calls that fail with listed HRESULTs, and attaching to or
 * starting a PowerPoint application. Extension methods on shapes and tables read and write text,
 * swap a shape for a text box or table at the same bounds, and copy data between PowerPoint tables
 * and DataTable objects. Most COM objects taken from a property or indexer are wrapped with
 * DisposeWithReleaseComObject in a using, so they are released when the scope ends. Shapes and
 * tables that a method returns are left for the caller to release. PowerPoint collections count
 * from 1 and DataTable rows and columns from 0, so loops shift by one when crossing between them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using UiPath.Presentations.Extensions;
using UiPath.Shared;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace UiPath.Presentations.Helpers;

static class ConversionHelpers
{

    public static MsoTriState ToMsoTriState(this bool value)
    {
        return value ? MsoTriState.msoTrue : MsoTriState.msoFalse;
    }

    /// <summary>
    /// Both msoTrue and msoCTrue map to true; msoFalse and any other tri-state value map to false.
    /// </summary>
    public static bool ToBool(this MsoTriState value)
    {
        return value == MsoTriState.msoTrue || value == MsoTriState.msoCTrue;
    }

}

static class MarshalHelpers
{
    /// <summary>
    /// The HRESULT set is built on first access and shared by every Retry call.
    /// </summary>
    private static readonly Lazy<HashSet<int>> _wellKnownComRetires = new Lazy<HashSet<int>>(WellKnownComRetries);
    private static HashSet<int> WellKnownComRetries()
    {
        var hashSet = new HashSet<int>();
        hashSet.Add(-2146777998);
        hashSet.Add(-2147418111);
        return hashSet;
    }

    /// <summary>
    /// The variable is passed by ref so the caller's own reference is set to null. A non-COM object
    /// is only cleared, not released, and a null input returns at once.
    /// </summary>
    public static void ReleaseAndClearComObject<T>(ref T o) where T : class
    {
        if (o == null)
            return;

        if (Marshal.IsComObject(o))
            Marshal.ReleaseComObject(o);

        o = null;
    }

    /// <summary>
    ///  Acts like in-place retry decorator for <paramref name="action"/> on transient COM exceptions.
    /// </summary>
    /// <param name="action">The operation to repeat.</param>
    /// <param name="repeat">The maximum number of tries.</param> 
    /// <param name="delay">The amount of milliseconds to wait between the tries.</param>
    public static void Retry(Action action, int repeat = 3, int delay = 50)
    {
        // A repeat of zero or less never invokes the action. For example, with the defaults of 3
        // and 50 the action runs at most three times, with at most two 50 ms sleeps.
        for (int i = 0; i < repeat; i++)
        {
            try
            {
                action();
                break;
            }
            catch (COMException ex) when (i != repeat - 1 && _wellKnownComRetires.Value.Contains(ex.HResult))
            {
                System.Threading.Thread.Sleep(delay);
            }
        }
    }
}

class PowerPointDefaultComInstanceManager : IPowerPointInstanceManager
{
    public PptComWrapper Attach()
    {
        var powerPoint = PowerPointHelpers.AttachToOpenPowerPoint();

        return new PptComWrapper(powerPoint);
    }

    /// <summary>
    /// Any exception from attaching, including when no running instance exists, falls back to
    /// starting a new application with the requested visibility.
    /// </summary>
    public PptComWrapper StartOrAttach(bool startVisible)
    {
        try
        {
            return Attach();
        }
        catch
        {
            return new PptComWrapper(PowerPointHelpers.StartNewApplication(startVisible));
        }
    }

    public void ForceClose()
    {
        throw new NotSupportedException();
    }
}

static class PowerpointExtensionMethods
{
    public static Microsoft.Office.Interop.PowerPoint.Shape FindShapeById(this Shapes shapes, int shapeId)
    {
        // Shapes is 1-based. Each non-matching shape is released at once, while the matching one
        // is returned unreleased for the caller to own. The method returns null when no id
        // matches.
        for (int i = 1; i <= shapes.Count; i++)
        {
            var shape = shapes[i];
            if (shape.Id == shapeId) return shape;
            shape.DisposeWithReleaseComObject().Dispose();
        }
        return null;
    }
    /// <summary>
    /// The parent Slide and its Shapes collection are released when the method returns; the new
    /// text box is returned to the caller.
    /// </summary>
    public static Microsoft.Office.Interop.PowerPoint.Shape ReplaceWithTextBox(this Microsoft.Office.Interop.PowerPoint.Shape shape)
    {
        Slide slide;
        using var sd = ((Slide)shape.Parent).DisposeWithReleaseComObject(out slide);
        Shapes shapes;
        using var ssd = slide.Shapes.DisposeWithReleaseComObject(out shapes);

        // The bounds are read before removal because the original shape is gone afterward.
        var (shapeLeft, shapeTop, shapeWidth, shapeHeight) = shape.GetBounds();
        shapes.RemoveShape(shape.Name);  // shape.Delete() causes spurious RPCError
        var newShape = shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, shapeLeft, shapeTop, shapeWidth, shapeHeight);

        return newShape;
    }
    /// <summary>
    /// Left and Top are clamped at 0, so a shape sticking off the slide is placed at its edge. For
    /// example, Left = -20 becomes 0. Width and Height pass through unchanged.
    /// </summary>
    public static (float, float, float, float) GetBounds(this Microsoft.Office.Interop.PowerPoint.Shape shape)
    {
        return (
            Math.Max(0, shape.Left),
            Math.Max(0, shape.Top),
            shape.Width,
            shape.Height);
    }
    /// <summary>
    /// Works like ReplaceWithTextBox, but puts a table of rows by cols at the removed shape's
    /// clamped bounds.
    /// </summary>
    public static Microsoft.Office.Interop.PowerPoint.Shape ReplaceWithTable(this Microsoft.Office.Interop.PowerPoint.Shape shape, int rows, int cols)
    {
        Slide slide;
        using var sd = ((Slide)shape.Parent).DisposeWithReleaseComObject(out slide);
        Shapes shapes;
        using var ssd = slide.Shapes.DisposeWithReleaseComObject(out shapes);

        var (shapeLeft, shapeTop, shapeWidth, shapeHeight) = shape.GetBounds();
        shapes.RemoveShape(shape.Name);
        return shapes.AddTable(rows, cols, shapeLeft, shapeTop, shapeWidth, shapeHeight);
    }
    /// <summary>
    /// The method is lazy: nothing is read until enumeration starts. Each placeholder is released
    /// when the loop moves past it, and the collection is released when enumeration ends or is
    /// disposed.
    /// </summary>
    public static IEnumerable<int> GetPlaceholderIds(this Shapes shapes)
    {
        using var ssd = shapes.Placeholders.DisposeWithReleaseComObject(out var placeholders);
        for (int i = 1; i <= placeholders.Count; i++)
        {
            using var pd = placeholders[i].DisposeWithReleaseComObject(out var placeholder);
            yield return placeholder.Id;
        }
    }
    public static void SetText(this Microsoft.Office.Interop.PowerPoint.Shape shape, string text)
    {
        // Shapes without a text frame are skipped silently rather than raising a COM error.
        if (shape.HasTextFrame != MsoTriState.msoTrue)
        {
            return;
        }
        using var sd0 = shape.TextFrame.DisposeWithReleaseComObject(out var tf);
        using var sd = tf.TextRange.DisposeWithReleaseComObject(out var tr);
        tr.Text = text;
    }
    public static string GetText(this Microsoft.Office.Interop.PowerPoint.Shape shape)
    {
        // Returns null, not an empty string, when the shape has no text frame.
        if (shape.HasTextFrame != MsoTriState.msoTrue)
        {
            return null;
        }
        using var sd0 = shape.TextFrame.DisposeWithReleaseComObject(out var tf);
        using var sd = tf.TextRange.DisposeWithReleaseComObject(out var tr);
        return tr.Text;
    }
    public static DataTable ToDataTable(this Microsoft.Office.Interop.PowerPoint.Table table)
    {
        var dataTable = new DataTable();

        // Retrieving info for the whole table
        int cols = 0;
        // The counts are read once up front so the Columns and Rows collections can be released
        // right away.
        using (table.Columns.DisposeWithReleaseComObject(out var columns))
            cols = columns.Count;
        int rows = 0;
        using (table.Rows.DisposeWithReleaseComObject(out var rows_))
            rows = rows_.Count;
        var startingRow = 1;

        // Setting Columns
        if (table.FirstRow == true)
        {
            // When the table marks its first row as a header, row 1 supplies the column names and
            // data starts at row 2. For example, a 4-row table yields 3 DataTable rows. A repeated
            // header text makes DataTable.Columns.Add throw.
            startingRow = 2;
            for (int c = 1; c <= cols; c++)
                dataTable.Columns.Add(table.GetDataTableCellText(1, c));
        } else
        {
            // Columns without headers need to be generated
            for (int c = 1; c <= cols; c++)
                dataTable.Columns.Add();
        }

        // Adding rows
        for (int r = startingRow; r <= rows; r++)
        {
            // DataTable indexes columns from 0, so PowerPoint column c goes to row[c - 1].
            var row = dataTable.NewRow();
            for (int c = 1; c <= cols; c++)
                row[c - 1] = table.GetDataTableCellText(r, c);
            dataTable.Rows.Add(row);
        }

        return dataTable;
    }
    public static Microsoft.Office.Interop.PowerPoint.Shape CreateShapeFromDataTable(this Shapes parent, DataTable dataTable, Microsoft.Office.Interop.PowerPoint.Shape shapeToReplace)
    {
        try
        {
            // A selection failure is only traced, so building the table goes on even when the
            // shape cannot be selected.
            shapeToReplace.Select();
        }
        catch (COMException x)
        {
            System.Diagnostics.Trace.TraceError(x.Message);
        }

        // Creating the table
        var shape = parent.AddTable(dataTable.Rows.Count, dataTable.Columns.Count, shapeToReplace.Left, shapeToReplace.Top, shapeToReplace.Width, shapeToReplace.Height);
        // The table takes the size and position of shapeToReplace, but that shape itself is not
        // removed here.
        using var sd = shape.Table.DisposeWithReleaseComObject(out var table);

        // The data is filled first; column names, if any, are inserted afterwards
        // as a new first row, which is then turned into the "headers row"
        table.FirstRow = false;

        // Adding data
        for (int r = 1; r <= dataTable.Rows.Count; r++)
        {
            for (int c = 1; c <= dataTable.Columns.Count; c++)
            {
                // Each value is written via ToString, so DBNull values become empty strings.
                var row = dataTable.Rows[r - 1][c - 1];
                using var d = table.Cell(r, c).DisposeWithReleaseComObject(out var cell);
                using (var td = cell.Shape.DisposeWithReleaseComObject(out var tempShape))
                    tempShape.SetText(row.ToString());
            }
        }

        // Adding the header at index 1 shifts the data down by one. For example, 3 data rows with
        // named columns end up as a 4-row table whose first row holds the names.
        if (!dataTable.HasDefaultColumnNames())
        {
            // If we have column names, add them now
            using (var d = table.Rows.DisposeWithReleaseComObject(out var rows))
            using (var row = rows.Add(1).DisposeWithReleaseComObject(out var newRow))
            using (var d0 = newRow.Cells.DisposeWithReleaseComObject(out var cells))
                for (int c = 1; c <= dataTable.Columns.Count; c++)
                    using (var d1 = cells[c].DisposeWithReleaseComObject(out var cell))
                        using (var d2 = cell.Shape.DisposeWithReleaseComObject(out var cellShape))
                            cellShape.SetText(dataTable.Columns[c - 1].ColumnName);

            // To repeat the new first row on every page, WE NOW SET FirstRow TO TRUE, 
            // which by default will change the formatting of the first row
            table.FirstRow = true;
        }

        return shape;
    }

    public static string GetDataTableCellText(this Table table, int row, int column)
    {
        // Both the cell and its shape are released before the text is returned.
        using var ssd = table.Cell(row, column).DisposeWithReleaseComObject(out var cell);
        using var sd = cell.Shape.DisposeWithReleaseComObject(out var cellShape);
        return cellShape.GetText();
    }
    public static void AppendToExistingTable(this Microsoft.Office.Interop.PowerPoint.Shape shape, DataTable dataTable, bool excludeHeaders)
    {
        using var sd0 = shape.Table.DisposeWithReleaseComObject(out var table);
        using var sd1 = table.Rows.DisposeWithReleaseComObject(out var rows);
        using var sd2 = table.Columns.DisposeWithReleaseComObject(out var columns);

        // Extra DataTable columns are dropped, and extra table columns in the new rows stay empty.
        // For example, 5 table columns and 3 data columns fill only columns 1 to 3.
        var cols = Math.Min(columns.Count, dataTable.Columns.Count);

        DataTableWrapper data = new DataTableWrapper(dataTable, excludeHeaders);

        // One new row is appended for each index from 1 to data.LastRowIndex. Rows.Add(-1) adds
        // the row at the end of the table.
        for (int addedRows = 1; addedRows <= data.LastRowIndex; addedRows++)
        {
            using var srd = rows.Add(-1).DisposeWithReleaseComObject(out var newRow);
            for (int c = 1; c <= cols; c++)
            {
                object row = data.GetCell(addedRows-1, c-1);
                using var scd = newRow.Cells[c].DisposeWithReleaseComObject(out var cell);
                using var sd = cell.Shape.DisposeWithReleaseComObject(out var cellShape);
                cellShape.SetText(row.ToString());
            }
        }
    }
    public static void OverwriteTableRange(this Microsoft.Office.Interop.PowerPoint.Shape shape, DataTable dataTable, int startingRow, int startingColumn, bool excludeHeaders)
    {
        using var sd0 = shape.Table.DisposeWithReleaseComObject(out var table);
        using var sd1 = table.Rows.DisposeWithReleaseComObject(out var rows);
        using var sd2 = table.Columns.DisposeWithReleaseComObject(out var columns);
        
        // Validate row and column numbers
        int lastRowIndex = rows.Count - 1; 
        // startingRow is an offset from 0 up to rows.Count - 1. Data row k lands on table row
        // startingRow + k, so 0 starts writing at the first row.
        if (startingRow < 0 || startingRow > lastRowIndex) 
            throw new PowerPointException(string.Format(Properties.UiPath_Presentations.AppendTable_RowOutOfBoundsTemplate, startingRow, lastRowIndex));
        if (startingColumn < 1 || startingColumn > columns.Count) 
            throw new PowerPointException(string.Format(Properties.UiPath_Presentations.AppendTable_ColumnOutOfBoundsTemplate, startingColumn, columns.Count));

        // Check if writing at start position is valid
        if (columns.Count < startingColumn || rows.Count < startingRow)
            return;

        DataTableWrapper data = new DataTableWrapper(dataTable, excludeHeaders);

        // Overwriting the contents of the table
        for (int relativeRowIndex = 1; relativeRowIndex <= data.LastRowIndex; relativeRowIndex++)
        {
            // When the data runs past the table's end, one row is appended per data row. For
            // example, a 5-row table with startingRow 3 and 4 data rows writes rows 4 and 5, then
            // adds rows 6 and 7.
            var actualRowIndex = relativeRowIndex + startingRow;
            if (actualRowIndex > rows.Count) 
                rows.Add(-1);
            // Columns are limited both by the room to the right of startingColumn and by the
            // DataTable's width. For example, 6 table columns, startingColumn 4 and 5 data columns
            // write 3 columns.
            for (int relativeColumnIndex = 1, maxColumns = Math.Min(columns.Count - startingColumn + 1, dataTable.Columns.Count); relativeColumnIndex <= maxColumns; relativeColumnIndex++)
            {
                var actualColumnIndex = startingColumn + relativeColumnIndex - 1;
                var row = data.GetCell(relativeRowIndex-1, relativeColumnIndex - 1);
                using var sd = table.Cell(actualRowIndex, actualColumnIndex).DisposeWithReleaseComObject(out var cell);
                using var ssd = cell.Shape.DisposeWithReleaseComObject(out var cellShape);
                cellShape.SetText(row.ToString());
            }
        }
    }
}

static class PowerPointHelpers
{
    private static readonly string PowerPointProcessName = "PowerPoint.Application";
    public static PowerPoint.Application AttachToOpenPowerPoint()
    {
        object selected = null;
        try
        {
            // If the active object is not a PowerPoint.Application, an exception is thrown.
            selected = UiMarshal.GetActiveObject(PowerPointProcessName);
            if (selected is PowerPoint.Application app)
                return app;
            Marshal.ReleaseComObject(selected);
            throw new PowerPointException(Properties.UiPath_Presentations.PowerPoint_CannotAttach);
        }
        catch
        {
            // The catch releases whatever object was obtained before rethrowing, so a failed
            // attach does not keep a COM reference held.
            if (selected != null)
                Marshal.ReleaseComObject(selected);
            throw;
        }
    }
    public static PowerPoint.Application StartNewApplication(bool setVisible = true)
    {
        PowerPoint.Application app = null;

        try
        {
            // The type comes from a fixed class id, and the created instance is cast to
            // PowerPoint.Application.
            var type = Marshal.GetTypeFromCLSID(new Guid("{91493441-5A91-11CF-8700-00AA0060263B}"));
            var application = (PowerPoint.Application)Activator.CreateInstance(type);

            // disable the error popups from powerpoint
            application.DisplayAlerts = PpAlertLevel.ppAlertsNone;

            app = application;
            // Visible is set only on request, so a started instance otherwise stays hidden.
            if (setVisible)
                app.Visible = MsoTriState.msoCTrue;
        }
        catch (Exception ex)
        {
            // if starting application failed, but after that is open
            // (this happens when, in debug, we look for the application in running processes, too
            // and we stumble upon one that was forcefully closed)
            if (app != null)
                Marshal.ReleaseComObject(app);

            System.Diagnostics.Trace.TraceWarning(ex.ToString());
            // Every start failure is reported as the same PowerPointException, with the original
            // error kept as the inner exception and written to the trace.
            throw new PowerPointException(Properties.UiPath_Presentations.PowerPointNotInstalled, ex);
        }

        return app;
    }
}
