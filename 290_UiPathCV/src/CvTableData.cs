/*
 * Holds a detected table as its column and row boundary coordinates plus optional cell text, and
 * derives a bounding rectangle from the outermost boundaries. Downscale and Offset build new
 * instances from transformed coordinates and pass the same cell text through.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace UiPath.CV
{
    public class CvTableData
    {
        private readonly Rectangle _area;        

        public CvTableData(IEnumerable<int> cols, IEnumerable<int> rows,IEnumerable<IEnumerable<string>> tableData = null)
        {
            Columns = cols.ToArray();
            Rows = rows.ToArray();

            // Min and Max throw on an empty sequence, so both cols and rows need at least one
            // value; columns 10, 50, 90 with rows 5, 40 give a rectangle at (10, 5) sized 80 by
            // 35.
            var minR = Rows.Min();
            var maxR = Rows.Max();
            var minC = Columns.Min();
            var maxC = Columns.Max();
            _area = new Rectangle(minC, minR, maxC - minC, maxR - minR);

            TableData = tableData;
        }

        public int Top => _area.Top;

        public int Left => _area.Left;

        public int Right => _area.Right;

        public int Bottom => _area.Bottom;

        public int Width => _area.Width;

        public int Height => _area.Height;

        public Rectangle Area => _area;
        
        public IReadOnlyCollection<int> Columns { get; }

        public IReadOnlyCollection<int> Rows { get; }

        public IEnumerable<IEnumerable<string>> TableData { get; }

        public CvTableData Downscale( double scaleFactor )
        {
            // The cast truncates toward zero, so a column at 101 with factor 2 becomes 50.
            return new CvTableData( Columns.Select( c => ( int ) ( c / scaleFactor ) ),
                Rows.Select( r => ( int ) ( r / scaleFactor ) ), TableData );
        }

        public CvTableData Offset( Point offset )
        {
            return new CvTableData( Columns.Select( c => c + offset.X ), Rows.Select( r => r + offset.Y ), TableData );
        }
    }
}
