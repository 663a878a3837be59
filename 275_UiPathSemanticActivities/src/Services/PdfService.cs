using System.IO;
using System.Drawing;
using BitMiracle.Docotic.Pdf;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Services;
using DocoticPdfDocument = BitMiracle.Docotic.Pdf.PdfDocument;
using PdfInfo = UiPath.Semantic.Activities.Models.PdfInfo;

namespace UiPath.Semantic.Activities.Services;

/// <summary>
/// Reads and fills PDF files through the licensed PDF component; it is registered only when
/// <see cref="PdfServiceLibrary.IsEnabled"/> (the licence is valid), else <see cref="PdfServiceNoImpl"/> runs.
/// A file that can't be read gives the same answers as the no-op service (null), so callers fall back to
/// image or OCR paths.
/// </summary>
internal class PdfService : IPdfService
{
    /// <summary>Pages are drawn at this resolution (dots per inch); PDF sizes are in points (72 per inch).</summary>
    private const double RenderResolution = 144;

    private readonly ITextItemMatchingService _textItemMatchingService;
    private readonly IProcessService _processService;
    private readonly IFileSystemService _fileSystemService;
    private readonly IPersistenceService _persistenceService;
    private readonly ITaggedLogger _logger;

    public PdfService(ITextItemMatchingService textItemMatchingService, IProcessService processService,
        IFileSystemService fileSystemService, IImageService imageService, IPersistenceService persistenceService,
        IConfigService configService, ITaggedLoggerFactory loggerFactory)
    {
        _textItemMatchingService = textItemMatchingService;
        _processService = processService;
        _fileSystemService = fileSystemService;
        _persistenceService = persistenceService;
        _logger = loggerFactory.Create<PdfService>();
    }

    /// <summary>The form's fields as schema elements, keyed by field name; null when the file has none.</summary>
    public Task<Schema?> GetSchemaAsync(string pdfFilePath, IUiNodeX? rootNode, CancellationToken token)
        => Task.FromResult(Read(pdfFilePath, document => CreateSchema(pdfFilePath, ReadElements(document, 0, document.PageCount), rootNode, false)));

    /// <summary>The same schema, with the raw PDF elements (their controls) for the DOM extraction of the viewer.</summary>
    public Task<Schema?> GetSchemaWithDOMAsync(string pdfFilePath, IUiNodeX? rootNode, CancellationToken token)
        => Task.FromResult(Read(pdfFilePath, document => CreateSchema(pdfFilePath, ReadElements(document, 0, document.PageCount), rootNode, true)));

    /// <summary>
    /// Writes the source values into the target PDF's fields (a check box is checked by a "true" value, a
    /// combo box takes its item that matches the value), saves the filled form in the persistence folder and
    /// opens it.
    /// </summary>
    public async Task FillPdfAsync(SchemaMatching matching, CancellationToken token)
    {
        var filePath = matching.TargetSchema?.IndicateElementData?.FilePath;
        if (string.IsNullOrEmpty(filePath))
            return;

        using var document = new DocoticPdfDocument(filePath);
        var controls = document.Pages.SelectMany(page => page.Controls).ToList();
        foreach (var mapping in matching.Mappings)
        {
            var name = (mapping.TargetElement?.RawElement as IRawPdfElement)?.Control?.Name ?? mapping.TargetElement?.Key;
            var control = controls.FirstOrDefault(c => c.Name == name);
            var value = mapping.SourceElement?.Value;
            switch (control)
            {
                case PdfTextBox textBox:
                    textBox.Text = value;
                    break;
                case PdfComboBox comboBox:
                    var item = await _textItemMatchingService.TryGetItemToSelectAsync(comboBox.Items.ToArray(), i => i, value, token);
                    comboBox.Text = item ?? value;
                    break;
                case PdfCheckBox checkBox:
                    checkBox.Checked = bool.TryParse(value, out var isChecked) ? isChecked : (mapping.SourceElement as SchemaElement)?.IsChecked == true;
                    break;
            }
        }

        var filledPath = Path.Combine(_persistenceService.GetFolderPath(), Path.GetFileName(filePath));
        document.Save(filledPath);
        _logger.Info?.Write("PDF filled: " + filledPath);
        _processService.OpenFile(filledPath);
    }

    public Task<DocumentText?> GetDocumentTextAsync(string pdfFilePath, int startPageIndex, int count, CancellationToken token)
        => Task.FromResult(Read(pdfFilePath, document =>
        {
            var pages = GetPages(document, startPageIndex, count).Select(p => p.Page).ToList();
            if (pages.Count == 0)
                return null;
            var text = string.Join(Environment.NewLine, pages.Select(p => p.GetText(new PdfTextExtractionOptions())));
            var formatted = string.Join(Environment.NewLine, pages.Select(p => p.GetText(new PdfTextExtractionOptions { WithFormatting = true })));
            return new DocumentText(text, formatted);
        }));

    /// <summary>The pages of the range as a PDF of their own, in Base64, with their count and sizes (in points).</summary>
    public Task<PdfInfo?> GetPdfBase64Async(string pdfFilePath, int startPageIndex, int count, CancellationToken token)
        => Task.FromResult(Read(pdfFilePath, document =>
        {
            var pages = GetPages(document, startPageIndex, count).ToList();
            if (pages.Count == 0)
                return null;
            using var extracted = document.CopyPages(pages[0].Index, pages.Count);
            using var stream = new MemoryStream();
            extracted.Save(stream);
            return new PdfInfo
            {
                Base64 = Convert.ToBase64String(stream.ToArray()),
                PageCount = pages.Count,
                PageSizes = pages.Select(p => new Size((int)Math.Round(p.Page.Width), (int)Math.Round(p.Page.Height))).ToArray(),
            };
        }));

    /// <summary>The pages of the range drawn as PNG images, with their fields placed on the images.</summary>
    public Task<PdfPageInfo[]?> GetPagesAsBase64Async(string pdfFilePath, int startPageIndex, int count, CancellationToken token)
        => Task.FromResult(Read(pdfFilePath, document => GetPages(document, startPageIndex, count).Select(p =>
        {
            var page = p.Page;
            var options = PdfDrawOptions.Create();
            options.HorizontalResolution = options.VerticalResolution = RenderResolution;
            using var stream = new MemoryStream();
            page.Save(stream, options);
            var scale = RenderResolution / 72;
            var elements = ReadElements(page).ToArray();
            foreach (var element in elements)
                element.UpdateArea(Point.Empty, scale);
            return new PdfPageInfo
            {
                ImageBase64 = Convert.ToBase64String(stream.ToArray()),
                Size = new Size((int)Math.Round(page.Width * scale), (int)Math.Round(page.Height * scale)),
                PageIdx = p.Index,
                RawElements = elements,
            };
        }).ToArray()));

    /// <summary>
    /// What a viewer may show in its title for each file: the document's title (when the document asks for
    /// it), the file name, and whether it is protected. Files that can't be read are left out.
    /// </summary>
    public Task<IEnumerable<PdfViewerInfo>?> GetViewerInfos(IEnumerable<string> pdfFilePaths, CancellationToken token)
        => Task.FromResult<IEnumerable<PdfViewerInfo>?>(pdfFilePaths
            .Select(path => Read(path, document => new PdfViewerInfo
            {
                Title = document.Info.Title,
                IsTitleUsed = document.DisplayDocTitle,
                FilePath = path,
                FileName = _fileSystemService.GetFileNameSafe(path),
                IsSecure = document.IsEncrypted,
            }))
            .Where(info => info != null)
            .ToList());

    private T? Read<T>(string pdfFilePath, Func<DocoticPdfDocument, T?> read) where T : class
    {
        try
        {
            using var document = new DocoticPdfDocument(pdfFilePath);
            return read(document);
        }
        catch (Exception e) when (e is not OutOfMemoryException)
        {
            _logger.Warning?.Write($"PDF not read ({pdfFilePath}): {e.Message}");
            return null;
        }
    }

    /// <summary>The pages from the start index on, at most count of them, with their indexes.</summary>
    private static IEnumerable<(int Index, PdfPage Page)> GetPages(DocoticPdfDocument document, int startPageIndex, int count)
        => Enumerable.Range(Math.Max(0, startPageIndex), Math.Max(0, Math.Min(count, document.PageCount - Math.Max(0, startPageIndex))))
            .Select(index => (index, document.GetPage(index)));

    private static IEnumerable<(int PageIndex, RawPdfElement Element)> ReadElements(DocoticPdfDocument document, int startPageIndex, int count)
        => GetPages(document, startPageIndex, count).SelectMany(p => ReadElements(p.Page).Select(e => (p.Index, e)));

    /// <summary>The page's visible text boxes, combo boxes and check boxes, with their areas in points.</summary>
    private static IEnumerable<RawPdfElement> ReadElements(PdfPage page)
        => page.Controls.Where(c => !c.Hidden && c.Type is PdfWidgetType.TextBox or PdfWidgetType.ComboBox or PdfWidgetType.CheckBox)
            .Select(control => new RawPdfElement
            {
                Control = control,
                Text = control switch
                {
                    PdfTextBox textBox => textBox.Text,
                    PdfComboBox comboBox => comboBox.Text,
                    PdfCheckBox checkBox => checkBox.Checked.ToString(),
                    _ => null,
                },
                ElementType = control.Type switch
                {
                    PdfWidgetType.TextBox => UIElementType.Input,
                    PdfWidgetType.ComboBox => UIElementType.ComboBox,
                    _ => UIElementType.Checkbox,
                },
                SelectItemInfo = control is PdfComboBox combo ? new SelectItemInfo(combo.Items) : null,
                Area = Rectangle.Round(control.BoundingBox.ToRectangleF()),
                Hint = control.Name,
            });

    private static Schema? CreateSchema(string pdfFilePath, IEnumerable<(int PageIndex, RawPdfElement Element)> rawElements, IUiNodeX? rootNode, bool withRawElements)
    {
        var raw = rawElements.ToList();
        if (raw.Count == 0)
            return null;
        var elements = raw.Select(r => new SchemaElement(r.Element.Control!.Name)
        {
            Value = r.Element.Text,
            Bounds = r.Element.Area,
            PageIndex = r.PageIndex,
            RawElement = r.Element,
            IsChecked = r.Element.Control is PdfCheckBox checkBox ? checkBox.Checked : null,
        });
        return new Schema(DetectionType.Pdf, elements, null, withRawElements ? raw.Select(r => r.Element) : null)
        {
            Node = rootNode,
            IndicateElementData = new IndicateElementData { FilePath = pdfFilePath, Node = rootNode },
        };
    }
}
