/*
 * Pairs a template evidence token with the page word it matched, together with the transformation,
 * merge count and distance of that match. Each instance owns a private clone of the matrix it is
 * given and disposes it in Dispose, and DeRotate yields a new, separately owned instance.
 */
using System;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using JetBrains.Annotations;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Matching
{
    [DebuggerDisplay("Word: '{MatchedWord.Text}', Template: '{TokenTemplate.Text}'")]
    internal class WordMatch: IDisposable
    {
        public TokenTemplate TokenTemplate { get; private set; }

        public TokenizedWord MatchedWord { get; private set; }

        public Matrix Transformation { get; private set; }

        public int NumberOfMergesRequired { get; private set; }

        public int Distance { get; set; }

        public WordMatch([NotNull]TokenTemplate tokenTemplate, [NotNull]TokenizedWord matchedWord,
            [NotNull]Matrix transformation, int numberOfMergesRequired, int distance)
        {
            Check.NotNull(tokenTemplate, nameof(tokenTemplate));
            Check.NotNull(matchedWord, nameof(matchedWord));
            TokenTemplate = tokenTemplate;
            MatchedWord = matchedWord;
            // Cloning leaves the caller owning the matrix it passed, so the caller can dispose it
            // independently.
            Transformation = transformation.Clone();
            NumberOfMergesRequired = numberOfMergesRequired;
            Distance = distance;
        }

        public WordMatch DeRotate(Rotation originalDocumentRotation, Box documentPageSize)
        {
            // The original match stays undisposed, so the caller must dispose both.
            return new WordMatch(TokenTemplate, MatchedWord.DeRotate(originalDocumentRotation, documentPageSize),
                Transformation.Clone(), NumberOfMergesRequired, Distance);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the transformation matrix is released.
                Transformation?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
