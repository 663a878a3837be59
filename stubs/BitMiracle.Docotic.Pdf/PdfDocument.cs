using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Pdf.IO;
using UglyToad.PdfPig.Exceptions;
using PdfPigDocument = UglyToad.PdfPig.PdfDocument;
using PdfSharpDocument = PdfSharp.Pdf.PdfDocument;
using PdfSharpReader = PdfSharp.Pdf.IO.PdfReader;

namespace BitMiracle.Docotic.Pdf
{
    /// <summary>
    /// A PDF document held as its bytes. Changes (pages appended, copied or removed) are made by PDFsharp and
    /// written back; reading (pages, text, images) goes through PdfPig, drawing through PDFium.
    /// </summary>
    public sealed class PdfDocument : IDisposable
    {
        private readonly string _password;
        private byte[] _data;
        private PdfPigDocument _reader;
        private string _userPassword;
        private string _ownerPassword;

        /// <summary>A new document with one empty page.</summary>
        public PdfDocument()
        {
            var document = new PdfSharpDocument();
            document.AddPage();
            _data = ToBytes(document);
        }

        public PdfDocument(string fileName) : this(fileName, null)
        {
        }

        /// <summary>Opens the file; a protected file needs its user or owner password.</summary>
        public PdfDocument(string fileName, string password)
        {
            _data = File.ReadAllBytes(fileName);
            _password = password;
            _ = Reader;
        }

        /// <summary>Opens the document read from the stream; the buffers are plain byte arrays here.</summary>
        public PdfDocument(Stream stream, PdfConfigurationOptions configuration)
        {
            using var copy = new MemoryStream();
            stream.CopyTo(copy);
            _data = copy.ToArray();
            _ = Reader;
        }

        private PdfDocument(byte[] data)
        {
            _data = data;
        }

        public int PageCount => Reader.NumberOfPages;

        public IReadOnlyList<PdfPage> Pages => Enumerable.Range(0, PageCount).Select(index => new PdfPage(this, index)).ToList();

        /// <summary>Owner permissions when the document can be opened for changes (not protected, or owner password).</summary>
        public PdfPermissions Permissions
        {
            get
            {
                try
                {
                    PdfSharpReader.Open(new MemoryStream(_data), _password, PdfDocumentOpenMode.Modify).Dispose();
                    return new PdfPermissions(true);
                }
                catch (PdfReaderException)
                {
                    return new PdfPermissions(false);
                }
            }
        }

        /// <summary>The user password that <see cref="Save(Stream)"/> protects the document with.</summary>
        public string UserPassword
        {
            set => _userPassword = value;
        }

        /// <summary>The owner password that <see cref="Save(Stream)"/> protects the document with.</summary>
        public string OwnerPassword
        {
            set => _ownerPassword = value;
        }

        internal byte[] Data => _data;

        internal string Password => _password;

        internal PdfPigDocument Reader =>
            _reader ??= PdfPigDocument.Open(_data, new UglyToad.PdfPig.ParsingOptions { Password = _password });

        /// <summary>True when the file can't be opened without a password.</summary>
        public static bool IsPasswordProtected(string fileName)
        {
            try
            {
                PdfPigDocument.Open(File.ReadAllBytes(fileName)).Dispose();
                return false;
            }
            catch (PdfDocumentEncryptedException)
            {
                return true;
            }
        }

        public void Append(string fileName) => Append(File.ReadAllBytes(fileName));

        /// <summary>Adds every page of the given document at the end.</summary>
        public void Append(byte[] data) => Edit(document =>
        {
            using var source = PdfSharpReader.Open(new MemoryStream(data), PdfDocumentOpenMode.Import);
            foreach (var page in source.Pages)
            {
                document.AddPage(page);
            }
        });

        /// <summary>A new document with copies of the given zero-based pages, in the order given.</summary>
        public PdfDocument CopyPages(int[] pageIndexes)
        {
            using var source = PdfSharpReader.Open(new MemoryStream(_data), _password, PdfDocumentOpenMode.Import);
            var copy = new PdfSharpDocument();
            foreach (var index in pageIndexes)
            {
                copy.AddPage(source.Pages[index]);
            }

            return new PdfDocument(ToBytes(copy));
        }

        /// <summary>Removes the given zero-based pages from this document and returns them as a new one.</summary>
        public PdfDocument ExtractPages(params int[] pageIndexes)
        {
            var extracted = CopyPages(pageIndexes);
            Edit(document =>
            {
                foreach (var index in pageIndexes.Distinct().OrderByDescending(index => index))
                {
                    document.Pages.RemoveAt(index);
                }
            });
            return extracted;
        }

        /// <summary>Removes pageCount pages from the zero-based startPage and returns them as a new document.</summary>
        public PdfDocument ExtractPages(int startPage, int pageCount) =>
            ExtractPages(Enumerable.Range(startPage, pageCount).ToArray());

        public PdfPage GetPage(int index) => new PdfPage(this, index);

        public void Save(string fileName)
        {
            using var file = File.Create(fileName);
            Save(file);
        }

        /// <summary>Writes the document, protected with the passwords set, if any.</summary>
        public void Save(Stream stream)
        {
            var data = _data;
            if (_userPassword != null || _ownerPassword != null)
            {
                using var document = PdfSharpReader.Open(new MemoryStream(_data), _password, PdfDocumentOpenMode.Modify);
                document.SecuritySettings.UserPassword = _userPassword ?? "";
                document.SecuritySettings.OwnerPassword = _ownerPassword ?? "";
                data = ToBytes(document);
            }

            stream.Write(data, 0, data.Length);
        }

        public void Dispose()
        {
            _reader?.Dispose();
            _reader = null;
        }

        private void Edit(Action<PdfSharpDocument> change)
        {
            using var document = PdfSharpReader.Open(new MemoryStream(_data), _password, PdfDocumentOpenMode.Modify);
            change(document);
            _data = ToBytes(document);
            Dispose();
        }

        private static byte[] ToBytes(PdfSharpDocument document)
        {
            using var stream = new MemoryStream();
            document.Save(stream, false);
            return stream.ToArray();
        }
    }
}
