/*
 * Holds one page's deskew transform and its precomputed inverse, together with the page's dominant
 * rotation and its pre-deskew size, so coordinates can be mapped in both directions. It owns both
 * matrices and disposes of them together.
 */
using System;
using System.Drawing.Drawing2D;

using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Skewing
{
    internal sealed class SkewDetails : IDisposable
    {
        public Matrix TransformationMatrix { get; }

        public Matrix InvertedTransformationMatrix { get; }

        public Rotation Rotation { get; }

        public Box OriginalSize { get; }

        public SkewDetails(Matrix matrix, Rotation rotation, Box originalSize)
        {
            Check.NotNull(matrix, nameof(matrix));

            TransformationMatrix = matrix;
            // Invert works in place, so it runs on a clone to keep the forward matrix unchanged.
            InvertedTransformationMatrix = matrix.Clone();
            InvertedTransformationMatrix.Invert();
            Rotation = rotation;
            OriginalSize = originalSize;
        }

        public void Dispose()
        {
            TransformationMatrix.Dispose();
            InvertedTransformationMatrix.Dispose();
        }
    }
}
