/*
 * Works out which PDF file a viewer window shows and which page it is on, from a UI node and the
 * viewer's process name. Both public methods load the PDF viewer definitions from server
 * configuration and pass them to private helpers. The file path comes from Adobe's document
 * attribute first. Failing that, the window title is matched against the PDF files the window has
 * open, by file name and then by document metadata. The page number comes from Adobe's page start
 * index, or from per-app selectors whose element text or attribute is parsed as a number.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Text;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Services;
using UiPath.UIAutomationNext.Utils;
using UiPath.UIAutomationNext.Utilities;

namespace UiPath.Semantic.Activities.Services;

internal class PdfViewerService : IPdfViewerService
{
    private readonly IDriverService _driverService;
    private readonly IDriverAsyncService _driverAsyncService;
    private readonly IPdfService _pdfService;
    private readonly IFileSystemService _fileSystemService;
    private readonly ITaggedLogger _logger;
    private readonly IServerConfigurationService _serverConfigurationService;
    private readonly ITelemetryService _telemetryService;
    private readonly IUiHighlightService _highlightService;
    private readonly IConfigService _configService;

    public PdfViewerService(IDriverService driverService, IDriverAsyncService driverAsyncService,
        IPdfService pdfService, IFileSystemService fileSystemService, ITaggedLoggerFactory loggerFactory,
        IServerConfigurationService serverConfigurationService, ITelemetryService telemetryService,
        IConfigService configService, IUiHighlightService highlightService)
    {
        _driverService = driverService;
        _driverAsyncService = driverAsyncService;
        _pdfService = pdfService;
        _fileSystemService = fileSystemService;
        _serverConfigurationService = serverConfigurationService;
        _telemetryService = telemetryService;
        _highlightService = highlightService;
        _configService = configService;
        _logger = loggerFactory.Create<PdfViewerService>();
    }

    public async Task<string> GetOpenFileAsync(IUiNodeX node, string processName, CancellationToken token)
    {
        var config = await _serverConfigurationService.GetAsync<PdfViewerDefinitions>(ServerConfigurationKey.PdfViewers, token);
        return await GetOpenFileInternalAsync(node, processName, config, token);
    }

    public async Task<int> GetPageIndexAsync(IUiNodeX node, string processName, CancellationToken token)
    {
        var config = await _serverConfigurationService.GetAsync<PdfViewerDefinitions>(ServerConfigurationKey.PdfViewers, token);
        var index = await GetPageIndexInternalAsync(node, processName, config, token);
        // The helper yields a 1-based page number or null, and it is turned into a 0-based index
        // here: "3" gives 2, and no number at all gives 0, the same as the first page.
        return index.HasValue ? index.Value - 1 : 0;
    }

    /// <summary>
    /// Only Adobe processes ask the driver for Acrobat file info. A result without a file path
    /// counts as failure, so callers fall back to their other detection steps.
    /// </summary>
    private bool TryGetAdobeFileInfo(IUiNodeX topParent, string processName, out AcrobatDocumentFileInfo adobeFileInfo)
    {
        adobeFileInfo = null;

        if (processName.IsAdobeExe() is false)
            return false;

        adobeFileInfo = _driverService.GetAcrobatDocumentFileInfo(topParent, true);
        if (adobeFileInfo?.FilePath is null)
            return false;

        _logger.Info?.Write("TryGetAdobeFileInfo extracted by Adobe attribute: {0}".FormatWith(adobeFileInfo));
        return true;
    }

    private async Task<int?> GetPageIndexInternalAsync(IUiNodeX node, string processName,
        PdfViewerDefinitions definitions, CancellationToken token)
    {
        // Adobe's page start index wins when it is present; otherwise, and for every other viewer,
        // the definition selectors below are tried.
        if (TryGetAdobeFileInfo(node, processName, out var adobeFileInfo) && adobeFileInfo.PageStartIndex.HasValue)
            return adobeFileInfo.PageStartIndex.Value;


        // For web subsystem nodes, the selectors run from the top-level window instead of the
        // given node.
        if (UiSubsystem.IsWeb(_driverService.GetSubsystem(node)))
            node = _driverService.TryGetTopLevelWindow(node);

        foreach (var definition in definitions.GetByApp(processName))
        {
            var pageIndexData = definition.PageIndexData;

            // Definitions may list only bare selector strings; these are wrapped into page index
            // entries with default options, so both forms are handled alike below.
            if (pageIndexData is null && definition.PageIndexSelectors.IsNullOrEmpty() is false)
                pageIndexData = definition.PageIndexSelectors
                    .Select(s => new PdfViewerPageIndexSelector { Selector = s })
                    .ToArray();

            // Definitions without any page selectors are skipped, so the next definition for the
            // same app gets its turn.
            if (pageIndexData is null || pageIndexData.Length == 0)
                continue;

            // Each entry becomes one partial selector in the same order, which lets each response
            // result be mapped back to pageIndexData by position.
            var selectorData = pageIndexData
                .Select(s => new PartialSelectorData
                {
                    Selector = s.Selector,
                    FindAll = s.FindAll,
                    Visibility = s.EnsureVisibility ? NElementVisibility.Visible : null
                }).ToArray();

            var response =  await _driverAsyncService.MultiFindAsync(node, selectorData, NWaitForReady.None, NElementVisibility.Any, token: token);

            if (token.IsCancellationRequested)
                continue;
        
            // If the first definition that has selectors finds no matches at all, the search ends
            // with null and later definitions are not tried.
            if (response is null || !response.Any(r => r.Value?.Matches is not null))
            {
                _telemetryService.SendPdfViewerAsync(processName, "NoSelectorMatches").DoNotAwait();
                return null;
            }

            // The page value is read from Text unless the definition names another attribute, and
            // a single entry can override that again.
            var attribute = definition.PageIndexAttribute.IsNullOrEmpty()
                ? UiNodeAttribute.Text
                : UiNodeAttribute.From(definition.PageIndexAttribute);

            int? pageIdx = null;
            // Results are walked in selector order and each result's matches in order. The first
            // match that parses to a positive number wins; a parsed zero or negative value leaves
            // the search going.
            response.ForEachWithIndex((result, idx) =>
            {
                if (pageIdx > 0 || result.Value?.Matches is null)
                    return;

                var data = pageIndexData[idx];

                result.Value.Matches.ForEachWithIndex((match, _) =>
                {
                    var response = match?.NodeX;
                    if (pageIdx > 0 || response is null)
                        return;

                    // Entries can require that the element's accessibility state does not contain
                    // "invisible", so hidden page fields are passed over.
                    if (data.EnsureVisibilityByAAState)
                    {
                        var aaState = _driverService.GetAttribute<string>(response, UiNodeAttribute.ActiveAccessibilityState);
                        if (!string.IsNullOrEmpty(aaState) && aaState.IndexOf("invisible", StringComparison.OrdinalIgnoreCase) != -1)
                            return;
                    }

                    var attributeToUse = attribute;
                    if (!string.IsNullOrEmpty(data.Attribute))
                        attributeToUse = UiNodeAttribute.From(data.Attribute);
                    
                    var value = _driverService.GetAttribute<string>(response, attributeToUse)?.Trim();

                    if (string.IsNullOrEmpty(value))
                    {
                        _telemetryService.SendPdfViewerAsync(processName, "AttributeValueIsEmpty_" + attribute.AttributeName).DoNotAwait();
                        return;
                    }

                    if (_configService.IsDebugDetectionsEnabled())
                        _highlightService.HighlightAsync(response, CancellationToken.None).DoNotAwait();
                    
                    // A plain number such as "4" is taken as the page number as it is.
                    if (int.TryParse(value, out var pageNumber))
                    {
                        pageIdx = pageNumber;
                        return;
                    }
                    
                    // Text such as "4 / 12" is split on the slash, and its first non-empty part "4
                    // " parses to 4 because integer parsing allows surrounding spaces.
                    if (value.Contains('/'))
                    {
                        var numerator = value.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        if (!string.IsNullOrEmpty(numerator) && int.TryParse(numerator, out var parsedPageNumber))
                        {
                            pageIdx = parsedPageNumber;
                            return;
                        }

                    }

                    // Values that are neither a number nor in slash form are sent to telemetry
                    // with the raw text, and the match is skipped.
                    _telemetryService.SendPdfViewerAsync(processName, "AttributeValueNotParseable_" + attribute.AttributeName + "_" + value).DoNotAwait();
                });
            });

            // The first definition that has selectors decides the result, even when that result
            // stays null.
            return pageIdx;
        }

        return null;
    }

    private async Task<string> GetOpenFileInternalAsync(IUiNodeX node, string processName,
        PdfViewerDefinitions definitions, CancellationToken token)
    {
        // Processes for which the definitions say not to infer a path get null straight away.
        if (definitions.ShouldInferPdfFilePath(processName) is false)
            return null;

        // Attributes and open files are read from the top parent window, not from the given node.
        var topParent = _driverService.GetTopParent(node);

        if (TryGetAdobeFileInfo(topParent, processName, out var adobeFileInfo))
            return adobeFileInfo.FilePath;

        var title = _driverService.GetAttribute<string>(topParent, UiNodeAttribute.Title);
        _logger.Info?.Write("Title : " + title);

        // Matching needs the window title; without one there is nothing to compare against.
        if (string.IsNullOrWhiteSpace(title))
            return null;

        // A null open-file list is treated as empty, and only PDF paths are kept.
        var pdfFilePaths = (_driverService.GetOpenFiles(topParent) ?? Array.Empty<string>())
            .Where(f => f.IsPdfFile())
            .ToArray();

        if (pdfFilePaths.Length > 0)
        {
            var matchingFilePath = await GetMatchingFilePathAsync(pdfFilePaths, title, token);
            if (matchingFilePath is not null)
                return matchingFilePath;
        }

        _logger.Warning?.Write($"FilePath NOT detected - title={title}, processName={processName}");

        return null;
    }

    private async Task<string> GetMatchingFilePathAsync(string[] pdfFilePaths, string pdfViewerTitle,
        CancellationToken token)
    {
        // The first pass compares each path's file name with the window title, without opening any
        // file.
        var matchByFilePath = pdfFilePaths.Where(p => IsMatch(p, pdfViewerTitle)).SingleOrDefaultSafe();
        if (matchByFilePath is not null)
        {
            _logger.Info?.Write("FilePath detected by file path directly: " + matchByFilePath);
            return matchByFilePath;
        }

        // Falls back to reading document metadata, because viewers may show the document title
        // instead of the file name.
        // The PDF service without its component (PdfServiceNoImpl) knows no document: no match.
        var pdfInfos = await _pdfService.GetViewerInfos(pdfFilePaths, token) ?? Enumerable.Empty<PdfViewerInfo>();
        var matches = pdfInfos.Where(i => IsMatch(i, pdfViewerTitle)).ToList();

        if (matches.Count == 0)
        {
            _logger.Info?.Write("NO MATCHES");
            return null;
        }

        if (matches.Count == 1)
        {
            var filePath = matches[0].FilePath;
            _logger.Info?.Write("FilePath detected by single match: " + filePath);
            return filePath;
        }

        // With several metadata matches, the longest viewer title wins. For the window "Doc -
        // Draft - Viewer", both "Doc" and "Doc - Draft" match, and "Doc - Draft" is chosen.
        var maxTitleLen = matches.Max(i => GetViewerTitle(i).Length);
        // A tie at the longest length is ambiguous, so no path is returned.
        if (matches.Count(i => GetViewerTitle(i).Length == maxTitleLen) > 1)
        {
            _logger.Info?.Write("NO MATCHES due to duplicate matching files: " + string.Join(", ",
                matches.Where(i => GetViewerTitle(i).Length == maxTitleLen)
                    .Select(i => i.FilePath)));
            return null;
        }

        var detectedFilePath = matches
            .First(i => GetViewerTitle(i).Length == maxTitleLen)
            .FilePath;
        _logger.Info?.Write("FilePath detected by viewer title max length: " + detectedFilePath);
        return detectedFilePath;
    }

    /// <summary>
    /// The comparison ignores case and needs the " - " separator after the file name, so "a.pdf"
    /// matches "a.pdf - Viewer" but not "a.pdf.old - Viewer".
    /// </summary>
    private bool IsMatch(string filePath, string pdfViewerTitle)
    {
        var fileName = _fileSystemService.GetFileNameSafe(filePath);
        return pdfViewerTitle.StartsWith(fileName + " - ", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Unlike the file-name check, these comparisons are case-sensitive. A document matches on an
    /// exact title, on its title followed by " - ", or, when secured, on a wildcard pattern.
    /// </summary>
    private static bool IsMatch(PdfViewerInfo info, string pdfViewerTitle)
    {
        var viewerTitle = GetViewerTitle(info);
        if (viewerTitle == pdfViewerTitle)
            return true;

        if (pdfViewerTitle.StartsWith(viewerTitle + " - "))
            return true;

        if (info.IsSecure)
        {
            viewerTitle = GetViewerTitle(info, false);
            // For secured documents, the plain title without the secured marker gets " (*) - *"
            // appended, so any bracketed marker and any viewer suffix may follow the title.
            viewerTitle += " (*) - *";
            if (TextMatcher.IsWildcardMatch(viewerTitle, pdfViewerTitle, false, false))
                return true;
        }

        return false;
    }

    private static string GetViewerTitle(PdfViewerInfo info,
        bool addSecured = true)
    {
        // The document title is used when the info marks it as used and it is not null; otherwise
        // the file name is used. Secured documents get " (SECURED)" appended unless addSecured is
        // false.
        var title = info.IsTitleUsed ? info.Title ?? info.FileName : info.FileName;
        if (info.IsSecure & addSecured)
            title += " (SECURED)";
        return title;
    }

    private static bool IsKnownPdfViewer(string processName) =>
        processName.IsAdobeExe() || "foxitpdfreader.exe".Equals(processName, StringComparison.OrdinalIgnoreCase);
}
