/*
 * Holds a cropped table image and a correlation id for histogram debug drawing, and hands out a
 * new numbered file path on each drawing call. Every drawing method is marked
 * Conditional("DEBUG"), so calls to it are dropped from builds without that symbol. With DebugPath
 * set to null, each method that checks it returns before asking for a path.
 */
using System.Collections.Immutable;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using AForge.Math;
using UiPath.TorvaVio.TableProcessing.Columns;
using UiPath.TorvaVio.TableProcessing.Rows;

namespace UiPath.TorvaVio.TableProcessing
{
    internal class HistogramDebugRender
    {
        /// <summary>
        /// Null here makes each drawing method stop at its IsNullOrEmpty check.
        /// </summary>
        private const string DebugPath = null;

        private readonly string _correlationId;
        private readonly Bitmap _image;

        /// <summary>
        /// GetCurrentPath advances this, so successive drawings for the same correlation id land in
        /// separate files.
        /// </summary>
        private int _drawCounter = 0;

        /// <summary>
        /// The bitmap is kept by reference and never disposed here, so the caller must keep it
        /// alive while drawing.
        /// </summary>
        public HistogramDebugRender(Bitmap image, string correlationId)
        {
            _image = image;
            _correlationId = correlationId;
        }

        [Conditional("DEBUG")]
        public void DrawColumns(Histogram horizontalHistogram)
        {
            if (string.IsNullOrEmpty(DebugPath))
            {
                return;
            }

            string path = this.GetCurrentPath();
        }

        [Conditional("DEBUG")]
        public void DrawColumns(Histogram horizontalHistogram, ImmutableArray<int> relevantPoints)
        {
            if (string.IsNullOrEmpty(DebugPath))
            {
                return;
            }

            string path = this.GetCurrentPath();
        }

        [Conditional("DEBUG")]
        public void DrawRows(Histogram verticalHistogram)
        {
            if (string.IsNullOrEmpty(DebugPath))
            {
                return;
            }

            string path = this.GetCurrentPath();
        }

        [Conditional("DEBUG")]
        public void DrawRows(Histogram verticalHistogram, System.Collections.Generic.IEnumerable<int> relevantPoints)
        {
        }

        [Conditional("DEBUG")]
        public void DrawRows(Histogram verticalHistogram, ImmutableArray<int> relevantPoints)
        {
            if (string.IsNullOrEmpty(DebugPath))
            {
                return;
            }

            string path = this.GetCurrentPath();
        }

        [Conditional("DEBUG")]
        public void Draw(Histogram horizontalHistogram, Histogram verticalHistogram)
        {
        }

        [Conditional("DEBUG")]
        public void Draw(Histogram horizontalHistogram, Histogram verticalHistogram, ImmutableArray<int> rows, ImmutableArray<int> columns)
        {
            if (string.IsNullOrEmpty(DebugPath))
            {
                return;
            }

            string path = this.GetCurrentPath();
        }

        private string GetCurrentPath()
        {
            // Post-increment means the first call yields "<id>.table.0.png" and the next
            // "<id>.table.1.png".
            return Path.Combine(DebugPath, $"{_correlationId}.table.{_drawCounter++}.png");
        }
    }
}
