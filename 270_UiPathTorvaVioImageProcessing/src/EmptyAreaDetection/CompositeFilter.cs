/*
 * Combines several AForge blob filters into one, keeping a blob only when every inner filter keeps
 * it.
 */
using System.Diagnostics.CodeAnalysis;
using AForge.Imaging;
using UiPath.TorvaVio.Utils;
using AForgeImaging = AForge.Imaging;

namespace UiPath.TorvaVio.ImageProcessing.EmptyAreaDetection
{
    internal class CompositeFilter : IBlobsFilter
    {
        private readonly AForgeImaging.IBlobsFilter[] _filters;

        /// <summary>
        /// Requires at least one filter. The array is stored by reference and not copied.
        /// </summary>
        public CompositeFilter(AForgeImaging.IBlobsFilter[] filters)
        {
            UiPath.TorvaVio.Utils.Check.NotEmpty(filters, nameof(filters));
            
            _filters = filters;
        }

        [SuppressMessage("ReSharper", "ReturnValueOfPureMethodIsNotUsed")]
        public bool Check(Blob blob)
        {
            var result = true;

            foreach (var filter in _filters)
            {
                // The &= operator does not short-circuit, so every filter is evaluated for each
                // blob even after one has returned false.
                result &= filter.Check(blob);
            }

            return result;
        }
    }
}
