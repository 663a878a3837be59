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
        public PdfDocument(Stream stream, PdfConfigurationOptions configuration) : this(stream, null, configuration)
        {
        }

        /// <summary>
        /// Opens the (protected) document read from the stream; a document that can't be read, or whose
        /// password is wrong, throws <see cref="PdfException"/> (<see cref="PdfIncorrectPasswordException"/>).
        /// </summary>
        public PdfDocument(Stream stream, string password, PdfConfigurationOptions configuration)
        {
            using var copy = new MemoryStream();
            stream.CopyTo(copy);
            _data = copy.ToArray();
            _password = password;
            try
            {
                _ = Reader;
            }
            catch (PdfDocumentEncryptedException ex)
            {
                throw new PdfIncorrectPasswordException("The password is incorrect.", ex);
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                throw new PdfException("The stream holds no readable PDF document.", ex);
            }
        }

        /// <summary>A new document with one empty page; the buffers are plain byte arrays here.</summary>
        public PdfDocument(PdfConfigurationOptions configuration) : this()
        {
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

        /// <summary>True when the document is encrypted (by a user password or by permissions only).</summary>
        public bool IsEncrypted => Reader.IsEncrypted;

        /// <summary>Whether the document asks viewers to show its title, not its file name, in their title bar.</summary>
        public bool DisplayDocTitle
        {
            get
            {
                using var document = PdfSharpReader.Open(new MemoryStream(_data), _password, PdfDocumentOpenMode.Import);
                return document.Internals.Catalog.Elements.GetDictionary("/ViewerPreferences")?.Elements.GetBoolean("/DisplayDocTitle") == true;
            }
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

        /// <summary>A new document with copies of pageCount pages from the zero-based startPage.</summary>
        public PdfDocument CopyPages(int startPage, int pageCount) =>
            CopyPages(Enumerable.Range(startPage, pageCount).ToArray());

        public PdfPage GetPage(int index) => new PdfPage(this, index);

        /// <summary>Inserts an empty page (of the default size) before the zero-based index.</summary>
        public PdfPage InsertPage(int index)
        {
            Edit(document => document.InsertPage(index));
            return GetPage(index);
        }

        /// <summary>Appends an empty page (of the default size).</summary>
        public PdfPage AddPage()
        {
            Edit(document => document.AddPage());
            return GetPage(PageCount - 1);
        }

        public void RemovePage(int index) => Edit(document => document.Pages.RemoveAt(index));

        /// <summary>An image to draw on the pages (see <see cref="PdfCanvas.DrawImage"/>), read from the stream.</summary>
        public PdfImage AddImage(Stream imageStream) => new PdfImage(imageStream);

        /// <summary>An image to draw on the pages, taken as a PNG copy of the picture.</summary>
        public PdfImage AddImage(System.Drawing.Image image)
        {
            using var stream = new MemoryStream();
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            stream.Position = 0;
            return new PdfImage(stream);
        }

        /// <summary>One of the standard fonts, to draw text with (see <see cref="PdfCanvas.Font"/>).</summary>
        public PdfFont AddFont(PdfBuiltInFont font) => PdfFont.BuiltIn(font);

        /// <summary>Drops the logical structure (tagging) of the document and of its pages.</summary>
        public void RemoveStructureInformation() => Edit(document =>
        {
            document.Internals.Catalog.Elements.Remove("/StructTreeRoot");
            document.Internals.Catalog.Elements.Remove("/MarkInfo");
            foreach (var page in document.Pages)
            {
                page.Elements.Remove("/StructParents");
            }
        });

        /// <summary>Drops the permissions that signatures set (the catalog's /Perms).</summary>
        public void RemoveSignaturePermissions() => Edit(document => document.Internals.Catalog.Elements.Remove("/Perms"));

        /// <summary>The fonts that the pages' resources name, each once.</summary>
        public IEnumerable<PdfFont> GetFonts()
        {
            using var document = PdfSharpReader.Open(new MemoryStream(_data), _password, PdfDocumentOpenMode.Modify);
            return document.Pages.Cast<PdfSharp.Pdf.PdfPage>()
                .Select(page => page.Elements.GetDictionary("/Resources")?.Elements.GetDictionary("/Font"))
                .Where(fonts => fonts != null)
                .SelectMany(fonts => fonts.Elements.Keys.Select(key => fonts.Elements.GetDictionary(key)?.Elements.GetName("/BaseFont")))
                .Where(name => name != null)
                .Distinct()
                .Select(name => new PdfFont(name.TrimStart('/')))
                .ToList();
        }

        public PdfInfo Info => new PdfInfo(this);

        /// <summary>The document's XMP metadata.</summary>
        public PdfMetadata Metadata => new PdfMetadata(this);

        /// <summary>How <see cref="Save(Stream)"/> writes the document (Flate compression compresses its content streams).</summary>
        public PdfSaveOptions SaveOptions { get; } = new PdfSaveOptions();

        public void Save(string fileName)
        {
            using var file = File.Create(fileName);
            Save(file);
        }

        /// <summary>Writes the document, protected with the passwords set, if any.</summary>
        public void Save(Stream stream) => Save(stream, SaveOptions);

        /// <summary>Writes the document as the options say, protected with the passwords set, if any.</summary>
        public void Save(Stream stream, PdfSaveOptions options)
        {
            var data = _data;
            var compress = options.Compression == PdfCompression.Flate;
            if (_userPassword != null || _ownerPassword != null || compress)
            {
                using var document = PdfSharpReader.Open(new MemoryStream(_data), _password, PdfDocumentOpenMode.Modify);
                if (_userPassword != null || _ownerPassword != null)
                {
                    document.SecuritySettings.UserPassword = _userPassword ?? "";
                    document.SecuritySettings.OwnerPassword = _ownerPassword ?? "";
                }
                document.Options.CompressContentStreams = compress;
                data = ToBytes(document);
            }

            stream.Write(data, 0, data.Length);
        }

        public void Dispose()
        {
            _reader?.Dispose();
            _reader = null;
        }

        internal void Edit(Action<PdfSharpDocument> change)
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

    /// <summary>A font of the document.</summary>
    public sealed class PdfFont
    {
        internal PdfFont(string name) : this(name, false, false)
        {
        }

        internal PdfFont(string name, bool bold, bool italic)
        {
            Name = name;
            Bold = bold;
            Italic = italic;
        }

        public string Name { get; }

        public bool Bold { get; }

        public bool Italic { get; }

        /// <summary>PDF fonts have no underline style (underlines are painted lines).</summary>
        public bool Underline => false;

        internal static PdfFont BuiltIn(PdfBuiltInFont font)
        {
            switch (font)
            {
                case PdfBuiltInFont.HelveticaBold:
                    return new PdfFont("Helvetica-Bold", true, false);
                case PdfBuiltInFont.CourierBold:
                    return new PdfFont("Courier-Bold", true, false);
                default:
                    return new PdfFont("Helvetica");
            }
        }

        /// <summary>The font to draw with: the standard families by their usual outline fonts, others by name.</summary>
        internal PdfSharp.Drawing.XFont ToXFont(double size)
        {
            SystemFontResolver.EnsureInstalled();
            // A subset font's name starts with its tag ("ABCDEF+Arial-Bold").
            var family = Name.Substring(Name.IndexOf('+') + 1).Split('-', ',')[0];
            family = family.StartsWith("Courier", StringComparison.OrdinalIgnoreCase) ? "Courier New"
                : family.StartsWith("Helvetica", StringComparison.OrdinalIgnoreCase) ? "Arial"
                : family.StartsWith("Times", StringComparison.OrdinalIgnoreCase) ? "Times New Roman"
                : family;
            var style = (Bold ? PdfSharp.Drawing.XFontStyleEx.Bold : PdfSharp.Drawing.XFontStyleEx.Regular)
                | (Italic ? PdfSharp.Drawing.XFontStyleEx.Italic : PdfSharp.Drawing.XFontStyleEx.Regular);
            return new PdfSharp.Drawing.XFont(family, size, style);
        }

        /// <summary>
        /// Would drop the glyphs that no text uses. Subsetting an embedded font program is not rebuilt in this
        /// stand-in: the font is kept whole.
        /// </summary>
        public void RemoveUnusedGlyphs()
        {
        }
    }

    /// <summary>The document's information dictionary (title, author, producer, dates...).</summary>
    public sealed class PdfInfo
    {
        private readonly PdfDocument _document;

        internal PdfInfo(PdfDocument document)
        {
            _document = document;
        }

        public string Title => _document.Reader.Information.Title;

        public string Creator => _document.Reader.Information.Creator;

        public string Author => _document.Reader.Information.Author;

        public string Producer => _document.Reader.Information.Producer;

        /// <summary>Removes every entry, keeping the XMP metadata.</summary>
        public void Clear() => Clear(false);

        /// <summary>Removes every entry; with <paramref name="removeMetadata"/> the XMP metadata of the document too.</summary>
        public void Clear(bool removeMetadata) => _document.Edit(document =>
        {
            document.Info.Elements.Clear();
            if (removeMetadata)
            {
                document.Internals.Catalog.Elements.Remove("/Metadata");
            }
        });
    }

    public enum PdfCompression
    {
        None,
        Flate
    }

    /// <summary>How a document is written.</summary>
    public sealed class PdfSaveOptions
    {
        public PdfCompression Compression { get; set; }
        public bool UseObjectStreams { get; set; }
        public bool RemoveUnusedObjects { get; set; }
        public bool OptimizeIndirectObjects { get; set; }
        public bool WriteWithoutFormatting { get; set; }
        public bool Linearize { get; set; }
    }

    /// <summary>The document's XMP metadata; its basic schema is there only when the document has XMP metadata.</summary>
    public sealed class PdfMetadata
    {
        private const string BasicNamespace = "http://ns.adobe.com/xap/1.0/";

        internal PdfMetadata(PdfDocument document)
        {
            if (document.Reader.TryGetXmpMetadata(out var xmp))
            {
                var creatorTool = xmp.GetXDocument().Descendants().FirstOrDefault(e => e.Name.NamespaceName == BasicNamespace && e.Name.LocalName == "CreatorTool")
                    ?.Value;
                Basic = new PdfBasicSchema(creatorTool == null ? null : new PdfXmpText(creatorTool));
            }
        }

        public PdfBasicSchema Basic { get; }
    }

    /// <summary>The XMP basic schema: the tool that created the document.</summary>
    public sealed class PdfBasicSchema
    {
        internal PdfBasicSchema(PdfXmpText creatorTool)
        {
            CreatorTool = creatorTool;
        }

        public PdfXmpText CreatorTool { get; }
    }

    public sealed class PdfXmpText
    {
        internal PdfXmpText(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
