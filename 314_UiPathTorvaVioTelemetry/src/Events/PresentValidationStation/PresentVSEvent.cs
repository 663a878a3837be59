/*
 * Summarises one validation station session as the event DocUnderstanding.PresentValidationStation
 * in the default container. It carries page and field counts, corrected fields, hotkeys used, the
 * largest marked table size, derived-part corrections, run time and whether an exception was
 * reported. Newtonsoft.Json can recreate it through the marked constructor.
 */
using Newtonsoft.Json;
using TelemetryClient.Contracts.Model;

namespace UiPath.TorvaVio.Telemetry.Events.PresentValidationStation
{
    class PresentVSEvent : TelemetryEvent
    {
        [JsonConstructor]
        public PresentVSEvent(int pageCount, int fieldCount, int fieldCorrectedCount, int hotkeyCount, int maxMarkedTableRows, int maxMarkedTableCols, DerivedPartCorrection[] derivedPartCorrections, int runMilliseconds, bool isReportException)
            : base("DocUnderstanding.PresentValidationStation", TelemetryConstants.DefaultContainer)
        {
            PageCount = pageCount;
            FieldCount = fieldCount;
            FieldCorrectedCount = fieldCorrectedCount;
            HotkeyCount = hotkeyCount;
            MaxMarkedTableRows = maxMarkedTableRows;
            MaxMarkedTableCols = maxMarkedTableCols;
            // The caller's array is stored by reference, so later edits to it show in the event; a
            // null array is stored as null.
            DerivedPartCorrections = derivedPartCorrections;
            RunMilliseconds = runMilliseconds;
            IsReportException = isReportException;
        }

        public int PageCount { get; }
        
        public int FieldCount { get; }

        public int FieldCorrectedCount { get; }
        
        public int HotkeyCount { get; }
        
        public int MaxMarkedTableRows { get; }
        
        public int MaxMarkedTableCols { get; }

        public DerivedPartCorrection[] DerivedPartCorrections { get; }
        
        public int RunMilliseconds { get; }
        
        public bool IsReportException { get; }
    }
}
