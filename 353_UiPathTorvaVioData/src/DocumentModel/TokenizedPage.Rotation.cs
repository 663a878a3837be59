using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.Utils;

namespace UiPath.TorvaVio.Data.DocumentModel
{
    internal sealed partial class TokenizedPage
    {
        /// <summary>
        /// The page with every section turned by the rotation; a quarter turn swaps the page's width and height.
        /// </summary>
        public TokenizedPage Rotate(Rotation rotation)
        {
            var size = Size.Rotate(rotation, Size.Width, Size.Height);
            var sections = Sections.Select(s => s.Rotate(rotation, Size)).ToImmutableArray();
            return new TokenizedPage(PageIndex, size, sections, ProcessingSource, TextLength, IndexInText, SkewAngle, PageMetadata);
        }
    }
}
