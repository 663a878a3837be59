/*
 * Groups per-page extraction state: the tokenized page, its rotation and transformation matrix,
 * document- and page-level confidences, a word-to-word map and a lazy renderer.
 */
using UiPath.DocumentProcessing.Contracts.Dom;
using System.Drawing.Drawing2D;
using UiPath.TorvaVio.Data.DocumentModel;
using System.Collections.Generic;

namespace UiPath.TorvaVio.PositionBasedExtraction.Extraction
{
    internal class PageInfo
    {
        public TokenizedPage DocumentPage { get; set; }
        public Rotation PageRotation { get; set; }
        public Matrix Transformation { get; set; }
        public float DocumentLevelConfidence { get; set; }
        public float PageLevelConfidence { get; set; }
        public Dictionary<TokenizedWord, TokenizedWord> WordsInPage { get; set; }
        /// <summary>
        /// The renderer holds a disposable bitmap once used, and PageInfo itself does not dispose
        /// it.
        /// </summary>
        public LazyPageRenderer PageRenderer { get; set; }
    }
}
