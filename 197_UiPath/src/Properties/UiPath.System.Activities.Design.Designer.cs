// The texts of the system activities' designers (plain English: the texts were not in the sources).
namespace UiPath.Activities.System.Design.Properties
{
    using global::System.Globalization;
    using global::System.Resources;

    internal class UiPath_System_Activities_Design
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("UiPath.Activities.System.Design.Properties.UiPath.System.Activities.Design", typeof(UiPath_System_Activities_Design).Assembly);

        internal static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        internal static string AdvancedExplanation => ResourceManager.GetString("AdvancedExplanation", resourceCulture);

        internal static string AdvancedOperationName => ResourceManager.GetString("AdvancedOperationName", resourceCulture);

        internal static string AnyQuantifierName => ResourceManager.GetString("AnyQuantifierName", resourceCulture);

        internal static string AnyWordCharacterExplanation => ResourceManager.GetString("AnyWordCharacterExplanation", resourceCulture);

        internal static string AnyWordCharacterOperationName => ResourceManager.GetString("AnyWordCharacterOperationName", resourceCulture);

        internal static string AnythingExplanation => ResourceManager.GetString("AnythingExplanation", resourceCulture);

        internal static string AnythingOperationName => ResourceManager.GetString("AnythingOperationName", resourceCulture);

        internal static string AtLeastOneQuantifierName => ResourceManager.GetString("AtLeastOneQuantifierName", resourceCulture);

        internal static string BetweenXAndYQuantifierName => ResourceManager.GetString("BetweenXAndYQuantifierName", resourceCulture);

        internal static string CategorySystem => ResourceManager.GetString("CategorySystem", resourceCulture);

        internal static string DeserializationException => ResourceManager.GetString("DeserializationException", resourceCulture);

        internal static string DigitExplanation => ResourceManager.GetString("DigitExplanation", resourceCulture);

        internal static string DigitOperationName => ResourceManager.GetString("DigitOperationName", resourceCulture);

        internal static string EmailExplanation => ResourceManager.GetString("EmailExplanation", resourceCulture);

        internal static string EmailOperationName => ResourceManager.GetString("EmailOperationName", resourceCulture);

        internal static string EmailTemplateName => ResourceManager.GetString("EmailTemplateName", resourceCulture);

        internal static string EndsWithExplanation => ResourceManager.GetString("EndsWithExplanation", resourceCulture);

        internal static string EndsWithOperationName => ResourceManager.GetString("EndsWithOperationName", resourceCulture);

        internal static string ExactlyQuantifierName => ResourceManager.GetString("ExactlyQuantifierName", resourceCulture);

        internal static string FilterDataTableDataTableDescription => ResourceManager.GetString("FilterDataTableDataTableDescription", resourceCulture);

        internal static string LiteralExplanation => ResourceManager.GetString("LiteralExplanation", resourceCulture);

        internal static string LiteralOperationName => ResourceManager.GetString("LiteralOperationName", resourceCulture);

        internal static string NotOneOfExplanation => ResourceManager.GetString("NotOneOfExplanation", resourceCulture);

        internal static string NotOneOfOperationName => ResourceManager.GetString("NotOneOfOperationName", resourceCulture);

        internal static string OneOfExplanation => ResourceManager.GetString("OneOfExplanation", resourceCulture);

        internal static string OneOfOperationName => ResourceManager.GetString("OneOfOperationName", resourceCulture);

        internal static string ST_DBP_027_ErrorFormat => ResourceManager.GetString("ST_DBP_027_ErrorFormat", resourceCulture);

        internal static string ST_DBP_027_Name => ResourceManager.GetString("ST_DBP_027_Name", resourceCulture);

        internal static string ST_DBP_027_Recommendation => ResourceManager.GetString("ST_DBP_027_Recommendation", resourceCulture);

        internal static string ST_USG_020_ErrorFormat => ResourceManager.GetString("ST_USG_020_ErrorFormat", resourceCulture);

        internal static string ST_USG_020_Name => ResourceManager.GetString("ST_USG_020_Name", resourceCulture);

        internal static string ST_USG_020_Recommendation => ResourceManager.GetString("ST_USG_020_Recommendation", resourceCulture);

        internal static string ST_USG_024_ErrorFormat => ResourceManager.GetString("ST_USG_024_ErrorFormat", resourceCulture);

        internal static string ST_USG_024_Name => ResourceManager.GetString("ST_USG_024_Name", resourceCulture);

        internal static string ST_USG_024_Recommendation => ResourceManager.GetString("ST_USG_024_Recommendation", resourceCulture);

        internal static string ST_USG_025_ErrorFormat_WhenInitialized => ResourceManager.GetString("ST_USG_025_ErrorFormat_WhenInitialized", resourceCulture);

        internal static string ST_USG_025_ErrorFormat_WhenNeverInitialized => ResourceManager.GetString("ST_USG_025_ErrorFormat_WhenNeverInitialized", resourceCulture);

        internal static string ST_USG_025_Name => ResourceManager.GetString("ST_USG_025_Name", resourceCulture);

        internal static string ST_USG_025_Recommendation => ResourceManager.GetString("ST_USG_025_Recommendation", resourceCulture);

        internal static string SY_USG_013_ErrorFormat => ResourceManager.GetString("SY_USG_013_ErrorFormat", resourceCulture);

        internal static string SY_USG_013_Name => ResourceManager.GetString("SY_USG_013_Name", resourceCulture);

        internal static string SY_USG_013_Recommendation => ResourceManager.GetString("SY_USG_013_Recommendation", resourceCulture);

        internal static string SectionAddDataColumn => ResourceManager.GetString("SectionAddDataColumn", resourceCulture);

        internal static string SectionAddDataColumnDescription => ResourceManager.GetString("SectionAddDataColumnDescription", resourceCulture);

        internal static string SectionAppendLine => ResourceManager.GetString("SectionAppendLine", resourceCulture);

        internal static string SectionAppendLineDescription => ResourceManager.GetString("SectionAppendLineDescription", resourceCulture);

        internal static string SectionFilterDataTable => ResourceManager.GetString("SectionFilterDataTable", resourceCulture);

        internal static string SectionFilterDataTableDescription => ResourceManager.GetString("SectionFilterDataTableDescription", resourceCulture);

        internal static string SectionInvokeWorkflowFile => ResourceManager.GetString("SectionInvokeWorkflowFile", resourceCulture);

        internal static string SectionInvokeWorkflowFileDescription => ResourceManager.GetString("SectionInvokeWorkflowFileDescription", resourceCulture);

        internal static string SectionLogMessage => ResourceManager.GetString("SectionLogMessage", resourceCulture);

        internal static string SectionLogMessageDescription => ResourceManager.GetString("SectionLogMessageDescription", resourceCulture);

        internal static string SectionMessageBox => ResourceManager.GetString("SectionMessageBox", resourceCulture);

        internal static string SectionMessageBoxDescription => ResourceManager.GetString("SectionMessageBoxDescription", resourceCulture);

        internal static string SectionOrchestratorHTTPRequest => ResourceManager.GetString("SectionOrchestratorHTTPRequest", resourceCulture);

        internal static string SectionOrchestratorHTTPRequestDescription => ResourceManager.GetString("SectionOrchestratorHTTPRequestDescription", resourceCulture);

        internal static string SectionReadTextFile => ResourceManager.GetString("SectionReadTextFile", resourceCulture);

        internal static string SectionReadTextFileDescription => ResourceManager.GetString("SectionReadTextFileDescription", resourceCulture);

        internal static string SectionRetryScope => ResourceManager.GetString("SectionRetryScope", resourceCulture);

        internal static string SectionRetryScopeDescription => ResourceManager.GetString("SectionRetryScopeDescription", resourceCulture);

        internal static string SectionWriteTextFile => ResourceManager.GetString("SectionWriteTextFile", resourceCulture);

        internal static string SectionWriteTextFileDescription => ResourceManager.GetString("SectionWriteTextFileDescription", resourceCulture);

        internal static string SerializationException => ResourceManager.GetString("SerializationException", resourceCulture);

        internal static string StartsWithExplanation => ResourceManager.GetString("StartsWithExplanation", resourceCulture);

        internal static string StartsWithOperationName => ResourceManager.GetString("StartsWithOperationName", resourceCulture);

        internal static string SystemDescription => ResourceManager.GetString("SystemDescription", resourceCulture);

        internal static string URLTemplateName => ResourceManager.GetString("URLTemplateName", resourceCulture);

        internal static string USDateExplanation => ResourceManager.GetString("USDateExplanation", resourceCulture);

        internal static string USDateOperationName => ResourceManager.GetString("USDateOperationName", resourceCulture);

        internal static string USDateTemplateName => ResourceManager.GetString("USDateTemplateName", resourceCulture);

        internal static string USPhoneExplanation => ResourceManager.GetString("USPhoneExplanation", resourceCulture);

        internal static string USPhoneOperationName => ResourceManager.GetString("USPhoneOperationName", resourceCulture);

        internal static string USPhoneTemplateName => ResourceManager.GetString("USPhoneTemplateName", resourceCulture);

        internal static string UrlExplanation => ResourceManager.GetString("UrlExplanation", resourceCulture);

        internal static string UrlOperationName => ResourceManager.GetString("UrlOperationName", resourceCulture);

        internal static string WhitespaceExplanation => ResourceManager.GetString("WhitespaceExplanation", resourceCulture);

        internal static string WhitespaceOperationName => ResourceManager.GetString("WhitespaceOperationName", resourceCulture);

        internal static string ZeroOrOneQuantifierName => ResourceManager.GetString("ZeroOrOneQuantifierName", resourceCulture);
    }
}
