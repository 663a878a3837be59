// Stand-in for the commercial word-processing library: the members that part 230 calls. The library's licence
// check is kept and no valid key exists here, so every load or create is refused before a document exists; the
// document model is not rebuilt.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xceed.Document.NET;

namespace Xceed.Words.NET
{
    /// <summary>
    /// The library's licence: the key the program sets. None is valid here.
    /// </summary>
    public static class Licenser
    {
        public static string LicenseKey { get; set; }

        internal static void CheckLicense()
        {
            throw new InvalidOperationException(string.IsNullOrEmpty(LicenseKey)
                ? "No license key was set for the word-processing library."
                : "The license key of the word-processing library is not valid.");
        }
    }

    /// <summary>
    /// A .docx document.
    /// </summary>
    public class DocX : Xceed.Document.NET.Document
    {
        private DocX()
        {
        }

        public static DocX Load(string filename)
        {
            Licenser.CheckLicense();
            return new DocX();
        }

        public static DocX Create(string filename)
        {
            Licenser.CheckLicense();
            return new DocX();
        }
    }
}

namespace Xceed.Document.NET
{
    /// <summary>
    /// A document: its paragraphs, text search and replace, saving.
    /// </summary>
    public abstract class Document : IDisposable
    {
        private static Exception NotRebuilt() => new NotSupportedException("The word-processing library is not rebuilt.");

        public IReadOnlyList<Paragraph> Paragraphs => throw NotRebuilt();

        public Paragraph InsertParagraph() => throw NotRebuilt();

        public Paragraph InsertParagraph(string text) => throw NotRebuilt();

        public List<int> FindAll(string text, RegexOptions options) => throw NotRebuilt();

        public void ReplaceText(string searchValue, string newValue, bool trackChanges, RegexOptions options) => throw NotRebuilt();

        public void Save() => throw NotRebuilt();

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A paragraph of a document.
    /// </summary>
    public class Paragraph
    {
        public string Text => throw new NotSupportedException("The word-processing library is not rebuilt.");

        public Paragraph InsertText(string value) => throw new NotSupportedException("The word-processing library is not rebuilt.");
    }
}
