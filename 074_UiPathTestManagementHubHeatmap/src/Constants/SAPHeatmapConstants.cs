/*
 * Holds fixed values used across the heatmap code: label prefixes, names of SAP remote function
 * modules, RFC connection, pool, language, trace and retry settings, and integer ratio weights.
 */
namespace UiPath.TestManagementHub.Heatmap.Constants;

public static class SapHeatmapConstants
{
    public const string TransactionLabelPrefix = "TRAN:";
    public const string ProgramLabelPrefix = "PROG:";
    public const string SAPRfcMethodGetAggregatesRfc = "/UIPATH/GET_AGGREGATES_RFC";
    public const string SAPRfcMethodGetDayWeekMonthAggregatesRfc = "/UIPATH/GET_D_W_M_AGGR_RFC";
    public const string SAPRfcMethodGetTransAnalyzedYesNo = "/UIPATH/TRANS_ANALYZED_YES_NO";
    public const string SAPRfcMethodGetTransportAnalysis = "/UIPATH/GET_TRANSPORT_ANALYSIS";
    public const string SAPRfcIdleTimeout = "60";
    public const string SAPRfcMaxPoolSize = "100";
    public const string SAPRfcPoolSize = "50";
    public const string SAPRfcLanguage = "EN";
    public const string SAPRfcTrace = "0";
    public const string SendImpactedUsers = " ";
    public const int SAPRfcRetryCount = 2;
    public const string TransactionActivity = "T";
    /// <summary>
    /// The five ratios below add up to 100 (40 + 10 + 10 + 10 + 30).
    /// </summary>
    public const int UserRatio = 40;
    public const int ExecutionRatio = 10;
    public const int TimeRatio = 10;
    public const int ObjectRatio = 10;
    public const int IntensityRatio = 30;
}
