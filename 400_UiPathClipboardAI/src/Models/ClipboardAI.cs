/*
 * Holds the data shapes that the clipboard AI feature passes between its windows and its detection
 * and extraction services, along with the few types that have behaviour of their own.
 * AsyncDocumentIdentifiersContext starts a document identifier request as soon as it is built. It
 * keeps the running task so callers can await it later, or restart it when the shared schema's
 * file page range moves. GlobalShortcutData turns a textual key gesture into a modifier mask and
 * virtual key pair. IndicateMode works as a set of shared singleton choices, and its subclasses
 * carry the payload for element, history, text, file or Base64 input; the multi-page ones choose
 * between sheet and page ranges.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Extensions;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Models.Contracts;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.Windows;
using UiPath.ClipboardAI.Windows.Contracts;
using UiPath.Semantic.Activities;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.API.Models;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models.ExtractData;

using HorizontalAlignment = System.Windows.HorizontalAlignment;

using Size = System.Drawing.Size;

using UiPath.Shared.Extensions;
using UiPath.UIAutomationNext.Models;
namespace UiPath.ClipboardAI.Models
{
    internal class AppOverlayInfo
    {
        public IUiNodeX Node { get; init; }

        public ApplicationOverlayType Type { get; init; }

        public Rectangle? Area { get; init; }
    }

    /// <summary>
    /// Wraps one in-flight document identifier lookup for a schema. The schema object is held by
    /// reference, so later changes to its file page range are seen here.
    /// </summary>
    internal class AsyncDocumentIdentifiersContext : IDocumentIdentifiersContext
    {
        private readonly Schema _schema;
        private readonly IDocumentIdentifierProvider _documentIdentifierProvider;

        /// <summary>
        /// Belongs to the current request only; it is replaced on every restart and disposed when
        /// cancelled.
        /// </summary>
        private CancellationTokenSource? _cancellationTokenSource;

        /// <summary>
        /// Snapshot of the schema's file page range taken when the current request started,
        /// compared against the live value to decide on a restart.
        /// </summary>
        private FilePageRange _filePageRange;
        private Task<string[]>? _task;

        public AsyncDocumentIdentifiersContext(Schema schema, IDocumentIdentifierProvider documentIdentifierProvider)
        {
            _schema = schema;
            _documentIdentifierProvider = documentIdentifierProvider;

            // The first lookup starts at construction without full extraction, so _task is already
            // set before any caller can await it.
            RunAsync(isFullExtractionRequired: false);
        }

        /// <summary>
        /// False once the task has finished, faulted or been cancelled.
        /// </summary>
        public bool IsRunning => _task is { IsCompleted: false };

        public async Task<string[]?> GetDocumentIdentifiersAsync(CancellationToken token)
        {
            try
            {
                // WaitAsync ends only the wait when this token fires; the provider request keeps
                // the separate token created in RunAsync.
                return await _task!.WaitAsync(token);
            }
            catch
            {
                // Every failure, including cancellation of the wait or of the request and provider
                // errors, comes back as null rather than being thrown, so callers must treat null
                // as no identifiers.
                return null;
            }
        }

        public void RefreshIfNeeded()
        {
            // When the stored range still equals the schema's current range, the method returns
            // without touching the running request. Only a changed range cancels it and starts a
            // new one that asks for full extraction.
            if (IsRefreshNeeded())
            {
                return;
            }

            // The previous request is signalled through its token before _task and the token
            // source are replaced.
            Cancel();
            RunAsync(isFullExtractionRequired: true);
        }

        private void Cancel()
        {
            // Cancel is signalled before Dispose so the provider sees the request end; nulling the
            // field turns a repeated Cancel into a no-op.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;
        }

        private void RunAsync(bool isFullExtractionRequired)
        {
            // Captured before the request is built, so the snapshot matches the range the provider
            // will work with.
            _filePageRange = _schema.IndicateElementData.FilePageRange;

            _cancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = _cancellationTokenSource.Token;

            DocumentIdentifiersRequest request = new DocumentIdentifiersRequest
            {
                Schema = _schema,
                IsFullExtractionRequired = isFullExtractionRequired
            };

            // The returned task replaces any earlier one, so GetDocumentIdentifiersAsync always
            // awaits the most recent request.
            _task = _documentIdentifierProvider.GetDocumentIdentifiersAsync(request, token);
        }

        private bool IsRefreshNeeded() => _filePageRange == _schema.IndicateElementData.FilePageRange;

        /// <summary>
        /// Returns the interface with the lookup already running.
        /// </summary>
        public static IDocumentIdentifiersContext From(Schema schema, IDocumentIdentifierProvider documentIdentifierProvider) => new AsyncDocumentIdentifiersContext(schema, documentIdentifierProvider);
    }

    /// <summary>
    /// Carries clipboard content as CSV data, together with the Excel link address when there is
    /// one; the address may be null.
    /// </summary>
    internal class ClipboardUpdatedEventArgs : EventArgs
    {
        public ClipboardUpdatedEventArgs(ExcelLinkAddress? address, CsvData csvData)
        {
            ExcelLinkAddress = address;
            CsvData = csvData;
        }

        public ExcelLinkAddress? ExcelLinkAddress { get; }

        public CsvData CsvData { get; }
    }

    /// <summary>
    /// NullValueHandling.Ignore makes Newtonsoft leave out any image, PDF, region or analysis
    /// property that is null, so unused fields add nothing to the JSON. TelemetryEvent has no such
    /// attribute and is written even when null.
    /// </summary>
    internal class DataCollection
    {
        public TelemetryEvent TelemetryEvent { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? SourceImageBase64 { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? SourcePdfBase64 { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Rectangle? SourceClassifierRegion { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? TargetImageBase64 { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? TargetImageCVAnalysisBase64 { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? PostExecutionTargetImageBase64 { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? TargetDOMAnalysis { get; set; }
        
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? SourceDOMAnalysis { get; set; }

        /// <summary>
        /// MemberwiseClone copies each property value. The strings cannot change, but
        /// TelemetryEvent is shared by reference between the original and the clone.
        /// </summary>
        public DataCollection Clone()
        {
            return (DataCollection)MemberwiseClone();
        }
    }

    internal record DataCollectionRequest
    {
        public DataCollection? Data { get; init; }

        public string? Name { get; init; }

        public DataCollectionType Type { get; init; }

        public string? OperationId { get; init; }

        public string? DestinationId { get; init; }
    }

    /// <summary>
    /// Pairs the element being indicated with the detection type to try, and records whether it is
    /// the source side.
    /// </summary>
    internal class DetectionContext
    {
        public DetectionContext(IndicateElementData indicateData, DetectionTypeData detectionTypeData, bool isSource)
        {
            IsSource = isSource;
            IndicateData = indicateData;
            DetectionTypeData = detectionTypeData;
        }

        public bool IsSource { get; }

        public IndicateElementData IndicateData { get; }

        public DetectionTypeData DetectionTypeData { get; }

        public bool IsDetectionTypeFallback { get; set; }

        /// <summary>
        /// Builds a context for another detection type while keeping the same indicated element,
        /// source flag and fallback flag, so a retry with a different type still reports whether it
        /// came from a fallback.
        /// </summary>
        public DetectionContext Clone(DetectionTypeData detectionTypeData)
        {
            return new DetectionContext(IndicateData, detectionTypeData, IsSource)
            {
                IsDetectionTypeFallback = IsDetectionTypeFallback
            };
        }
    }

    internal record DetectionOptions
    {
        public DetectionMode Mode { get; init; }

        public DetectionScreenshotMode ScreenshotMode { get; init; }

        public DetectionCancellationMode CancellationMode { get; init; }

        /// <summary>
        /// Shared instance whose settings all hold their enum default values. Because the record is
        /// init-only, callers can derive variants with a with expression without changing it.
        /// </summary>
        public static DetectionOptions Default { get; } = new DetectionOptions();
    }

    internal class DetectionTypeInfo
    {
        /// <summary>
        /// Built-in type: the display name always comes from the enum, and the caller decides
        /// whether it is enabled.
        /// </summary>
        public DetectionTypeInfo(DetectionType detectionType, bool isEnabled)
        {
            DetectionType = detectionType;
            DisplayName = DetectionType.GetDisplayName();
            IsEnabled = isEnabled;
        }

        /// <summary>
        /// Custom model entry: a null display name falls back to the enum's name, the identifier is
        /// kept for ToDetectionTypeData, and the entry always starts enabled.
        /// </summary>
        public DetectionTypeInfo(DetectionType detectionType, string? displayName, string? id)
        {
            DetectionType = detectionType;
            DisplayName = displayName ?? detectionType.GetDisplayName();

            CustomDuModelIdentifier = id;

            IsEnabled = true;
        }

        public DetectionType DetectionType { get; }

        public string DisplayName { get; }

        public bool IsEnabled { get; set; }

        public string? CustomDuModelIdentifier { get; set; }

        public DetectionTypeData ToDetectionTypeData()
        {
            return new DetectionTypeData(
                 DetectionType,
                 CustomDuModelIdentifier);
        }
    }

    internal class DetectionTypeSectionInfo
    {
        /// <summary>
        /// Chains to the display-name constructor first, which creates the empty type list and
        /// recommendations. It then overwrites the recommendations and fills in the section
        /// details.
        /// </summary>
        public DetectionTypeSectionInfo(
            DetectionTypeSection section,
            string? shortDescription = null,
            string? recommendations = null,
            string? example = null,
            string? toolTip = null,
            string? iconKey = null) : this(section.GetDisplayName())
        {
            Section = section;

            ShortDescription = shortDescription;

            // Recommendations arrive as one string with one item per line, so "A" + NewLine + "B"
            // becomes ["A", "B"]. Empty entries are kept, so a trailing newline yields a trailing
            // empty string.
            Recommendations = string.IsNullOrEmpty(recommendations)
                ? Array.Empty<string>()
                : recommendations.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            // The example is wrapped in parentheses, so "invoice" becomes "(invoice)"; null or
            // empty gives null.
            Example = string.IsNullOrEmpty(example) ? null : $"({example})";

            ToolTip = toolTip;
            IconKey = iconKey;
        }

        /// <summary>
        /// Used directly for sections without a DetectionTypeSection value, in which case Section
        /// stays null.
        /// </summary>
        public DetectionTypeSectionInfo(string displayName)
        {
            DisplayName = displayName;
            Recommendations = Array.Empty<string>();

            DetectionTypeInfos = new List<DetectionTypeInfo>();
        }

        public DetectionTypeSection? Section { get; }

        public string DisplayName { get; }

        public string? ShortDescription { get; }

        public string[] Recommendations { get; }

        public string? Example { get; }

        public string? ToolTip { get; }

        public string? IconKey { get; }

        public List<DetectionTypeInfo> DetectionTypeInfos { get; }

        /// <summary>
        /// True when at least one contained type is enabled; an empty section reports false.
        /// </summary>
        public bool IsEnabled => DetectionTypeInfos.Any(d => d.IsEnabled);

        public void AddDetectionTypeInfo(DetectionTypeInfo detectionTypeInfo)
        {
            DetectionTypeInfos.Add(detectionTypeInfo);
        }

        public bool Contains(DetectionTypeData detectionType)
        {
            // Matching goes through AreEqual rather than reference equality, so a newly built
            // DetectionTypeData can still be found.
            return DetectionTypeInfos.Any(d => d.AreEqual(detectionType));
        }
    }

    internal class ExtractDataConfig : BaseDataConfig<ExtractDataConfigEntry>
    {
    }


    internal class ExtractDataConfigEntry : IConfigDataEntry
    {
        public string? Application { get; set; }

        public NBrowserType BrowserType { get; set; }

        public string? Url { get; set; }

        public TargetAnchorableDto? Target { get; set; }

        public TargetAnchorableDto? NextLink { get; set; }

        public ExtractType ExtractionType { get; set; }

        public string? Settings { get; set; }

        public string? Metadata { get; set; }

        public LimitType LimitType { get; set; }

        public int LimitCount { get; set; }
        
        public long Timestamp { get; set; }

        /// <summary>
        /// A match needs this entry's full selector to equal the other's, or its fuzzy selector to
        /// equal the other's. A selector that is null or empty here is skipped, so when both are
        /// empty the result is false. An argument of any other entry type never matches.
        /// </summary>
        public bool Matches(IConfigDataEntry configEntry)
        {
            bool matches = false;

            if (configEntry is not ExtractDataConfigEntry configDataEntry)
            {
                return matches;
            }

            if (!Target!.FullSelectorArgument.IsNullOrEmpty())
            {
                matches = configDataEntry.Target.FullSelectorArgument == Target!.FullSelectorArgument;
            }

            if (!Target!.FuzzySelectorArgument.IsNullOrEmpty())
            {
                matches = matches || configDataEntry.Target.FuzzySelectorArgument == Target!.FuzzySelectorArgument;
            }

            return matches;
        }
    }

    internal class ExtractedData
    {
        public RawUiNodeElement[] Elements { get; }

        public Schema Schema { get; }
    }

    internal class FeedbackRequest
    {
        public FeedbackRequest(
            int score,
            string text,
            string source)
        {
            Score = score;
            Text = text;
            Source = source;
        }

        public string Text { get; }

        public int Score { get; }

        public string Source { get; }
    }

    /// <summary>
    /// A shortcut stored as a modifier mask plus a virtual key code. Equality compares both values,
    /// while the hash uses only the key, which stays consistent with Equals because equal instances
    /// share a key.
    /// </summary>
    internal class GlobalShortcutData : IEquatable<GlobalShortcutData>
    {
        /// <summary>
        /// Lazy creates the WPF converter on the first parse and reuses it for every later call.
        /// </summary>
        private static readonly Lazy<System.Windows.Input.KeyGestureConverter> s_keyGestureConverter =
            new(() => new System.Windows.Input.KeyGestureConverter());

        public GlobalShortcutData(uint modifiers, uint key)
        {
            Modifiers = modifiers;
            Key = key;
        }

        public uint Modifiers { get; }

        public uint Key { get; }

        public bool Equals(GlobalShortcutData? other)
        {
            // When other is null, both lifted comparisons against null are false, so the result is
            // false.
            return Modifiers == other?.Modifiers && Key == other?.Key;
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as GlobalShortcutData);
        }

        public override int GetHashCode()
        {
            return (int)Key;
        }

        public static bool TryParse(string? text, out GlobalShortcutData? data)
        {
            data = null;
            // Blank text is rejected before the converter runs, and any parse failure leaves data
            // null.
            if (string.IsNullOrWhiteSpace(text) || !TryGetModifiersAndKey(text!, out (uint, uint) result))
            {
                return false;
            }

            // A parsed key of zero counts as no key and is rejected.
            if (result.Item2 == default)
            {
                return false;
            }

            data = new GlobalShortcutData(result.Item1, result.Item2);
            return true;
        }

        private static bool TryGetModifiersAndKey(string shortcut, out (uint Modifiers, uint Key) result)
        {
            result = (0, 0);

            try
            {
                // The WPF converter parses text such as "Ctrl+Shift+V"; text it cannot parse
                // throws and is caught below.
                var keyGesture = (System.Windows.Input.KeyGesture)s_keyGestureConverter.Value.ConvertFrom(shortcut)!;
                // The WPF Key is mapped to its Win32 virtual key code, which the WinForms Keys
                // enum shares, so V becomes 0x56.
                var key = (Keys)System.Windows.Input.KeyInterop.VirtualKeyFromKey(keyGesture.Key);

                // A gesture whose main key is Shift itself is rejected.
                if (key is Keys.ShiftKey or Keys.LShiftKey or Keys.RShiftKey)
                {
                    return false;
                }

                const uint noRepeat = 0x4000;
                // WPF modifier values are bit flags. For "Ctrl+Shift+V", Control (2) | Shift (4) |
                // 0x4000 gives 0x4006, and the key is 0x56.
                result = ((uint)keyGesture.Modifiers | noRepeat, (uint)key);
                return true;
            }
            catch (Exception ex)
            {
                // The error is traced, and result stays (0, 0) so TryParse fails.
                ex.Trace(System.Diagnostics.TraceEventType.Error);
                return false;
            }
        }
    }

    internal class GlobalShortcutPressedEventArgs : EventArgs
    {
        public GlobalShortcutPressedEventArgs(GlobalShortcutType type)
        {
            Type = type;
        }

        public GlobalShortcutType Type { get; }
    }

    /// <summary>
    /// Bundles what a highlight pass needs: the settings, the detection window, the root node and
    /// app area the elements belong to, the elements themselves and the callback that receives the
    /// selection.
    /// </summary>
    internal class HighlightElementsRequest
    {
        public HighlightSettings? Settings { get; set; }

        public IDetectionTypeWindow? Window { get; set; }

        public IUiNodeX? RootNode { get; set; }

        public Rectangle AppArea { get; set; }

        public IRawElement[]? Elements { get; set; }

        public ISelectionCallback? Callback { get; set; }
    }

    internal class ImageViewerSourceProvider : IImageViewerSourceProvider
    {
        public System.Windows.FrameworkElement? Parent { get; set; }

        public IImagesSource? ImagesSource { get; set; }

        public UiPath.Shared.Recorder.Design.Windows.Contracts.IWindow? Owner { get; set; }
    }

    /// <summary>
    /// Modes are compared by reference. The protected constructor blocks outside instances, and
    /// each static property returns the same object every time. Modes that carry data are subclass
    /// instances created for each use.
    /// </summary>
    internal class IndicateMode
    {
        protected IndicateMode()
        {
        }

        public static IndicateMode Default { get; } = new IndicateMode();

        public static IndicateMode RegionSelect { get; } = new IndicateMode();

        public static IndicateMode ExtractData { get; } = new IndicateMode();

        public static IndicateMode PreviousDestination { get; } = new IndicateMode();

        public static IndicateMode IntegratedDestination { get; } = new IndicateMode();
    }

    internal sealed class ElementIndicateMode : IndicateMode
    {
        public IndicateElementData Element { get; init; }
    }

    internal sealed class HistoryIndicateMode : IndicateMode
    {
        public string HistoryEntryId { get; init; }
    }

    internal sealed class TextIndicateMode : IndicateMode
    {
        public string Text { get; init; }
    }

    /// <summary>
    /// Input spanning several pages or sheets: Range holds the requested range as text, and
    /// RangeType says how to read it.
    /// </summary>
    internal abstract class MultiPageIndicateMode : IndicateMode
    {
        public string Range { get; init; }

        public abstract RangeType RangeType { get; }
    }

    internal sealed class FileIndicateMode : MultiPageIndicateMode
    {
        public string FilePath { get; init; }

        /// <summary>
        /// Table-based files are ranged by sheet, all others by page.
        /// </summary>
        public override RangeType RangeType => FilePath.IsTableBasedFile() ? RangeType.Sheet : RangeType.Page;
    }

    internal sealed class Base64IndicateMode : MultiPageIndicateMode
    {
        public string Base64 { get; init; }

        public UiPath.UIAutomationNext.API.Enums.FileType FileType { get; init; }

        /// <summary>
        /// Doc and Office Base64 content is ranged by sheet, every other file type by page.
        /// </summary>
        public override RangeType RangeType => FileType is UiPath.UIAutomationNext.API.Enums.FileType.Doc or UiPath.UIAutomationNext.API.Enums.FileType.Office ? RangeType.Sheet : RangeType.Page;
    }
}
