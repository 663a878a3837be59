/*
 * Renders debug images of histograms for one bitmap, naming each output file from a correlation id
 * and a running counter. Every non-empty public draw method returns at once when DebugPath is
 * empty. Otherwise it takes the next file path and hands the stored image, histograms and marker
 * positions to HistogramDebugUtils. Because the methods carry Conditional("DEBUG"), calls to them
 * are dropped from calling code compiled without the DEBUG symbol.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Drawing;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Histograms.DebugHelpers
{
    internal class HistogramDebugRender
    {
        private const string DebugPath = null;

        private readonly string _correlationId;

        private readonly Bitmap _image;

        /// <summary>
        /// Shared by all draw calls and advanced only by GetCurrentPath, so each draw that gets
        /// past the guard in one instance writes to a new file name.
        /// </summary>
        private int _drawCounter;

        public HistogramDebugRender(Bitmap image, string correlationId)
        {
            _image = image;
            _correlationId = correlationId;
        }

        [Conditional("DEBUG")]
        public void DrawColumns(Histogram horizontalHistogram)
        {

            // Path.Combine throws on a null path, so this guard has to come before GetCurrentPath
            // is called.
            if (string.IsNullOrEmpty(DebugPath))
                return;

            var path = GetCurrentPath();
            HistogramDebugUtils.DrawHorizontal(_image, horizontalHistogram, path);
        }

        [Conditional("DEBUG")]
        public void DrawColumns(Histogram horizontalHistogram, ImmutableArray<int> relevantPoints)
        {

            if (string.IsNullOrEmpty(DebugPath))
                return;

            var path = GetCurrentPath();
            HistogramDebugUtils.DrawHorizontal(_image, horizontalHistogram, relevantPoints, path);
        }

        [Conditional("DEBUG")]
        public void DrawRows(Histogram verticalHistogram)
        {

            if (string.IsNullOrEmpty(DebugPath))
                return;

            var path = GetCurrentPath();
            HistogramDebugUtils.DrawVertical(_image, verticalHistogram, path);
        }

        [Conditional("DEBUG")]
        public void DrawRows(Histogram verticalHistogram, IEnumerable<int> relevantPoints)
        {
        }

        [Conditional("DEBUG")]
        public void DrawRows(Histogram verticalHistogram, ImmutableArray<int> relevantPoints)
        {

            if (string.IsNullOrEmpty(DebugPath))
                return;

            var path = GetCurrentPath();
            HistogramDebugUtils.DrawVertical(_image, verticalHistogram, relevantPoints, path);
        }

        [Conditional("DEBUG")]
        public void Draw(Histogram horizontalHistogram, Histogram verticalHistogram)
        {
        }

        [Conditional("DEBUG")]
        public void Draw(Histogram horizontalHistogram,
            Histogram verticalHistogram,
            ImmutableArray<int> rows,
            ImmutableArray<int> columns)
        {

            if (string.IsNullOrEmpty(DebugPath))
                return;

            var path = GetCurrentPath();
            HistogramDebugUtils.Draw(_image, horizontalHistogram, verticalHistogram, rows, columns, path);
        }

        private string GetCurrentPath()
        {
            // The post-increment uses the current counter and then advances it: with id "abc" the
            // first two calls yield abc.table.0.png and abc.table.1.png inside DebugPath.
            return Path.Combine(DebugPath, $"{_correlationId}.table.{_drawCounter++}.png");
        }
    }
}
