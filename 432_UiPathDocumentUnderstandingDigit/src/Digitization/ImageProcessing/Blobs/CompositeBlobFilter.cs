/*
 * Combines several blob filters with logical AND, keeping a blob only when every filter keeps it;
 * at least one filter is required.
 */
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs
{
    internal class CompositeBlobFilter : IBlobFilter
    {
        private readonly IBlobFilter[] _filters;

        public CompositeBlobFilter(IBlobFilter[] filters)
        {
            Check.NotEmpty(filters, nameof(filters));
            _filters = filters;
        }

        public bool ShouldKeep(Blob blob)
        {
            bool ShouldKeep = true;
            foreach (IBlobFilter filter in _filters)
            {
                // &= evaluates every filter, even after an earlier one has rejected the blob.
                ShouldKeep &= filter.ShouldKeep(blob);
            }

            return ShouldKeep;
        }
    }
}
