/*
 * Defines the fields that both classification and validation data inherit. They give where the
 * document, its encoded copy, text, object model and taxonomy are kept, plus an optional rejection
 * reason and a version string.
 */
using System;

namespace UiPath.DocumentUnderstanding.Contracts
{
    public abstract class DocumentData
    {
        /// <summary>
        /// Kept but marked obsolete, so any use is flagged at build time; BucketName is the field
        /// to use instead.
        /// </summary>
        [Obsolete("Please use the BucketName field instead.")]
        public long BucketId { get; set; }

        public string BucketName { get; set;}

        public string DocumentId { get; set; }

        public string DocumentPath { get; set; }

        public string EncodedDocumentPath { get; set; }

        public string TextPath { get; set; }

        public string DocumentObjectModelPath { get; set; }

        public string TaxonomyPath { get; set; }

        public DocumentRejectionDetails DocumentRejectionDetails { get; set;}

        public string Version { get; set; }
    }
}
