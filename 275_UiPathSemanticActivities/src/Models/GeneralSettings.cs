/*
 * Holds app-wide settings that switch features, tune timings and thresholds, and nest export and
 * highlight options. Flags without initializers start off, and the rest start on or at fixed
 * values. Debug mode feeds two derived flags, so turning it on also turns on debug detections and
 * the document-type picker.
 */
using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Models
{
    internal class GeneralSettings
    {
        public bool EnableFastExecution { get; set; }
        public string UniversalEngine { get; set; }
        public string ComputerVisionApiKey { get; set; }
        public bool EnableDebugMode { get; set; }

        private bool _enableDebugDetections;
        /// <summary>
        /// Reading ORs the stored value with EnableDebugMode. While debug mode is on, this reads
        /// true even after it is set to false; the stored value shows again once debug mode is off.
        /// </summary>
        public bool EnableDebugDetections { get => _enableDebugDetections || EnableDebugMode; set => _enableDebugDetections = value; }

        /// <summary>
        /// Read-only and has no setting of its own; it always equals EnableDebugMode.
        /// </summary>
        public bool EnableDocTypePicker => EnableDebugMode;

        public bool EnableUnstructuredPaste { get; set; }
        public bool EnableWebInnerText { get; set; }
        public bool EnableGoogleSheets { get; set; }
        public bool EnableImageDPIResize { get; set; }
        public bool DisableTelemetry { get; set; }
        public bool EnableDebuggerScreenshot { get; set; }

        public bool EnableSourceCVTableDetection { get; set; }

        // Nullable Properties
        public int? ActiveCollapseMilliseconds { get; set; }
        /// <summary>
        /// Null means the timing was not configured.
        /// </summary>
        public int? DebounceCollapseMilliseconds { get; set; }
        public int? DebounceExpandMilliseconds { get; set; }
        public bool EnableToolbarExpandDebounceAverage { get; set; }
        public bool EnablePasteDropdown { get; set; }
        public bool EnableLLMClassifier { get; set; }
        public bool EnableSourceTypeDetection { get; set; } = true;
        public bool EnableDestinationHighlighting { get; set; } = true;
        public bool ResetDestinationOnCancel { get; set; } = true;
        public EnvironmentVersion Environment { get; set; } = EnvironmentVersion.Production;
        /// <summary>
        /// Starts as an empty array rather than null, so it can be enumerated without a null check
        /// unless null is assigned.
        /// </summary>
        public DetectionTypeSettings[] DetectionTypes { get; set; } = Array.Empty<DetectionTypeSettings>();
        public string TutorialLink { get; set; } = "http://tutorials.example/clippy22.10";

        /// <summary>The tutorial videos of the extractors panel and of the transformations (none unless configured).</summary>
        public string TutorialExtractorsLink { get; set; }
        public string TutorialTransformationsLink { get; set; }

        /// <summary>
        /// The data collected about field executions: all of them or only the failed ones, at most this many per run
        /// (none when unset), with the target application's image or without it.
        /// </summary>
        public bool FieldCollectAll { get; set; }
        public int? MaximumFieldCollection { get; set; }
        public bool ExtractAppImage { get; set; }

        public bool EnableMapperAutoHide { get; set; } = true;
        /// <summary>
        /// The defaults are a 0.90 minimum score for showing the mapper and at most 3 PDF pages.
        /// </summary>
        public double ShowMapperMinScore { get; set; } = 0.90;
        public int PdfMaxPages { get; set; } = 3;
        public bool EnablePrintWindowScreenshot { get; set; } = true;
        public bool EnableExecutionCache { get; set; } = true;
        public bool EnablePasteWithMapper { get; set; } = true;
        public bool EnableTutorial { get; set; } = true;

        public bool AutoOpenDetection { get; set; } = true;

        /// <summary>
        /// Both nested objects are created per instance, so each GeneralSettings starts with its
        /// own non-null Export and Highlights.
        /// </summary>
        public ExportSettings Export { get; set; } = new ExportSettings();
        public HighlightSettings Highlights { get; set; } = new HighlightSettings();
    }
}
