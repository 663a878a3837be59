using System;
using System.Collections.Generic;
using System.IO;

namespace UiPath.DocumentUnderstanding.Digitizer.Pdf
{
    /// <summary>
    /// An open PDF document: its pages, new documents made of its pages, and saving.
    /// </summary>
    public interface IPdfDocument : IDisposable
    {
        int PageCount { get; }

        IReadOnlyList<IPdfPage> Pages { get; }

        /// <summary>
        /// True when the document is not protected or was opened with its owner password.
        /// </summary>
        bool HasOwnerPermission { get; }

        /// <summary>
        /// A new document with copies of the given zero-based pages, in the order given (repeats allowed).
        /// </summary>
        IPdfDocument GeneratePdfDocument(IEnumerable<int> pageIndexes);

        void Save(Stream stream);

        /// <summary>
        /// Saves the document protected with the given passwords; a document not opened as owner is saved as it is.
        /// </summary>
        void Save(Stream stream, string userPassword, string ownerPassword);
    }

    /// <summary>
    /// A page of an <see cref="IPdfDocument"/>.
    /// </summary>
    public interface IPdfPage
    {
        /// <summary>
        /// Size of the page as displayed (rotation applied), in page units.
        /// </summary>
        System.Drawing.Size Size { get; }

        /// <summary>
        /// Page units per inch.
        /// </summary>
        double Resolution { get; }

        IPdfImage[] EmbeddedImages { get; }

        string GetText(bool withFormatting);

        /// <summary>
        /// Draws the page at the given resolution into the stream, which is left at its start.
        /// </summary>
        void DrawPage(Stream output, double dpi, DigitizerImageFormat format);
    }

    /// <summary>
    /// An image embedded in a page.
    /// </summary>
    public interface IPdfImage
    {
        bool IsMask { get; }

        bool HasMask { get; }

        /// <summary>
        /// Writes the image into the stream, which is left at its start.
        /// </summary>
        void Save(Stream output);
    }

    /// <summary>
    /// Opens PDF documents.
    /// </summary>
    public interface IPdfProcessor
    {
        /// <summary>
        /// Opens the document read from the stream; with <paramref name="disposeStream"/> the document
        /// disposes the stream with itself.
        /// </summary>
        /// <exception cref="Exceptions.PdfIncorrectPasswordException">The password opens the document neither as user nor as owner.</exception>
        /// <exception cref="ArgumentException">The stream can't be read or holds no PDF document ("Invalid input stream").</exception>
        IPdfDocument OpenDocument(Stream stream, string password, bool disposeStream);
    }
}
