/*
 * Pair of width settings, set only through the constructor, shared by the processors and their
 * DocumentScaling instances.
 */
using BitMiracle.Docotic.Pdf;

namespace UiPath.TorvaVio.PDF.Optimization.Processors
{
    internal class ScalingConfiguration
    {
        /// <summary>
        /// Used by the parameterless constructors of ImageProcessor and PdfProcessor, with 2000 and
        /// 500 as the two values.
        /// </summary>
        public static readonly ScalingConfiguration Default = new ScalingConfiguration(2000, 500);

        public int WidthTargetForResize { get; private set; }
        public int WidthTolerance { get; private set; }

        public ScalingConfiguration(int widthTargetForResize, int widthTolerance)
        {
            this.WidthTargetForResize = widthTargetForResize;
            this.WidthTolerance = widthTolerance;
        }
    }
}
