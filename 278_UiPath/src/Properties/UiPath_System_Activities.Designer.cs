using System.Globalization;
using System.Resources;

namespace UiPath.Activities.System.Properties
{
    /// <summary>
    /// The system activities' texts (UiPath_System_Activities.resx), by name.
    /// </summary>
    public class UiPath_System_Activities
    {
        private static ResourceManager resourceMan;

        internal UiPath_System_Activities()
        {
        }

        public static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("UiPath.Activities.System.Properties.UiPath.System.Activities", typeof(UiPath_System_Activities).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string Activity_BuildCollection_MenuAction_UseItems => ResourceManager.GetString(nameof(Activity_BuildCollection_MenuAction_UseItems), Culture);
        public static string Activity_BuildCollection_MenuAction_UseNextItems => ResourceManager.GetString(nameof(Activity_BuildCollection_MenuAction_UseNextItems), Culture);
        public static string Activity_QueueItem_Property_QueueName_Description => ResourceManager.GetString(nameof(Activity_QueueItem_Property_QueueName_Description), Culture);
        public static string Activity_RemoveFromCollection_Property_ActionType_All_DisplayName => ResourceManager.GetString(nameof(Activity_RemoveFromCollection_Property_ActionType_All_DisplayName), Culture);
        public static string Activity_RemoveFromCollection_Property_ActionType_Index_DisplayName => ResourceManager.GetString(nameof(Activity_RemoveFromCollection_Property_ActionType_Index_DisplayName), Culture);
        public static string Activity_RemoveFromCollection_Property_ActionType_Item_DisplayName => ResourceManager.GetString(nameof(Activity_RemoveFromCollection_Property_ActionType_Item_DisplayName), Culture);
        public static string Activity_RepeatNumberOfTimesX_Property_CurrentIndex_Name => ResourceManager.GetString(nameof(Activity_RepeatNumberOfTimesX_Property_CurrentIndex_Name), Culture);
        public static string Activity_TimeTrigger_DayOfWeek_Friday_DisplayName => ResourceManager.GetString(nameof(Activity_TimeTrigger_DayOfWeek_Friday_DisplayName), Culture);
        public static string Activity_TimeTrigger_DayOfWeek_Monday_DisplayName => ResourceManager.GetString(nameof(Activity_TimeTrigger_DayOfWeek_Monday_DisplayName), Culture);
        public static string Activity_TimeTrigger_DayOfWeek_Saturday_DisplayName => ResourceManager.GetString(nameof(Activity_TimeTrigger_DayOfWeek_Saturday_DisplayName), Culture);
        public static string Activity_TimeTrigger_DayOfWeek_Sunday_DisplayName => ResourceManager.GetString(nameof(Activity_TimeTrigger_DayOfWeek_Sunday_DisplayName), Culture);
        public static string Activity_TimeTrigger_DayOfWeek_Thursday_DisplayName => ResourceManager.GetString(nameof(Activity_TimeTrigger_DayOfWeek_Thursday_DisplayName), Culture);
        public static string Activity_TimeTrigger_DayOfWeek_Tuesday_DisplayName => ResourceManager.GetString(nameof(Activity_TimeTrigger_DayOfWeek_Tuesday_DisplayName), Culture);
        public static string Activity_TimeTrigger_DayOfWeek_Wednesday_DisplayName => ResourceManager.GetString(nameof(Activity_TimeTrigger_DayOfWeek_Wednesday_DisplayName), Culture);
        public static string Activity_TimeTrigger_Frequency_CronExpression => ResourceManager.GetString(nameof(Activity_TimeTrigger_Frequency_CronExpression), Culture);
        public static string Activity_TimeTrigger_Frequency_Daily => ResourceManager.GetString(nameof(Activity_TimeTrigger_Frequency_Daily), Culture);
        public static string Activity_TimeTrigger_Frequency_Hourly => ResourceManager.GetString(nameof(Activity_TimeTrigger_Frequency_Hourly), Culture);
        public static string Activity_TimeTrigger_Frequency_MinuteByMinute => ResourceManager.GetString(nameof(Activity_TimeTrigger_Frequency_MinuteByMinute), Culture);
        public static string Activity_TimeTrigger_Frequency_Monthly => ResourceManager.GetString(nameof(Activity_TimeTrigger_Frequency_Monthly), Culture);
        public static string Activity_TimeTrigger_Frequency_SpecificDays => ResourceManager.GetString(nameof(Activity_TimeTrigger_Frequency_SpecificDays), Culture);
        public static string Activity_TimeTrigger_Frequency_Weekly => ResourceManager.GetString(nameof(Activity_TimeTrigger_Frequency_Weekly), Culture);
        public static string Activity_TimeTrigger_TimeZone_UseTenantTimezone => ResourceManager.GetString(nameof(Activity_TimeTrigger_TimeZone_UseTenantTimezone), Culture);
        public static string AddActivityDisplayName => ResourceManager.GetString(nameof(AddActivityDisplayName), Culture);
        public static string AddDataRowArrayRowDisplayName => ResourceManager.GetString(nameof(AddDataRowArrayRowDisplayName), Culture);
        public static string AddDataRowDataRowDisplayName => ResourceManager.GetString(nameof(AddDataRowDataRowDisplayName), Culture);
        public static string AdvancedOperationName => ResourceManager.GetString(nameof(AdvancedOperationName), Culture);
        public static string AnyQuantifierName => ResourceManager.GetString(nameof(AnyQuantifierName), Culture);
        public static string AnyWordCharacterOperationName => ResourceManager.GetString(nameof(AnyWordCharacterOperationName), Culture);
        public static string AnythingOperationName => ResourceManager.GetString(nameof(AnythingOperationName), Culture);
        public static string AtLeastOneQuantifierName => ResourceManager.GetString(nameof(AtLeastOneQuantifierName), Culture);
        public static string BetweenXAndYQuantifierName => ResourceManager.GetString(nameof(BetweenXAndYQuantifierName), Culture);
        public static string CreateFileNameDescription => ResourceManager.GetString(nameof(CreateFileNameDescription), Culture);
        public static string CreateFilePathDescription => ResourceManager.GetString(nameof(CreateFilePathDescription), Culture);
        public static string CredentialNamePasswordMenuAction => ResourceManager.GetString(nameof(CredentialNamePasswordMenuAction), Culture);
        public static string CredentialNameSecurePasswordMenuAction => ResourceManager.GetString(nameof(CredentialNameSecurePasswordMenuAction), Culture);
        public static string DeserializationException => ResourceManager.GetString(nameof(DeserializationException), Culture);
        public static string DigitOperationName => ResourceManager.GetString(nameof(DigitOperationName), Culture);
        public static string EmailOperationName => ResourceManager.GetString(nameof(EmailOperationName), Culture);
        public static string EndsWithOperationName => ResourceManager.GetString(nameof(EndsWithOperationName), Culture);
        public static string ExactlyQuantifierName => ResourceManager.GetString(nameof(ExactlyQuantifierName), Culture);
        public static string FilePlaceholder => ResourceManager.GetString(nameof(FilePlaceholder), Culture);
        public static string FindDayOfWeekDateModification => ResourceManager.GetString(nameof(FindDayOfWeekDateModification), Culture);
        public static string FolderPath => ResourceManager.GetString(nameof(FolderPath), Culture);
        public static string FolderPathPlaceholder => ResourceManager.GetString(nameof(FolderPathPlaceholder), Culture);
        public static string GetQueueItemsDurationPlaceholder => ResourceManager.GetString(nameof(GetQueueItemsDurationPlaceholder), Culture);
        public static string LiteralOperationName => ResourceManager.GetString(nameof(LiteralOperationName), Culture);
        public static string Log => ResourceManager.GetString(nameof(Log), Culture);
        public static string LogLevelPlaceholder => ResourceManager.GetString(nameof(LogLevelPlaceholder), Culture);
        public static string LogPlaceholder => ResourceManager.GetString(nameof(LogPlaceholder), Culture);
        public static string MenuActionLocalPath => ResourceManager.GetString(nameof(MenuActionLocalPath), Culture);
        public static string MenuActionResource => ResourceManager.GetString(nameof(MenuActionResource), Culture);
        public static string MissingPermissionsAccessForbidden => ResourceManager.GetString(nameof(MissingPermissionsAccessForbidden), Culture);
        public static string ModifyDate_AddSubtractTimePeriod => ResourceManager.GetString(nameof(ModifyDate_AddSubtractTimePeriod), Culture);
        public static string ModifyDate_FindStartEnd => ResourceManager.GetString(nameof(ModifyDate_FindStartEnd), Culture);
        public static string NotOneOfOperationName => ResourceManager.GetString(nameof(NotOneOfOperationName), Culture);
        public static string OneOfOperationName => ResourceManager.GetString(nameof(OneOfOperationName), Culture);
        public static string Options => ResourceManager.GetString(nameof(Options), Culture);
        public static string Output => ResourceManager.GetString(nameof(Output), Culture);
        public static string QueueName => ResourceManager.GetString(nameof(QueueName), Culture);
        public static string RemoveDataRowRowDisplayName => ResourceManager.GetString(nameof(RemoveDataRowRowDisplayName), Culture);
        public static string RemoveDataRowRowIndexDisplayName => ResourceManager.GetString(nameof(RemoveDataRowRowIndexDisplayName), Culture);
        public static string RobotEmptyApiVersionsException => ResourceManager.GetString(nameof(RobotEmptyApiVersionsException), Culture);
        public static string SerializationException => ResourceManager.GetString(nameof(SerializationException), Culture);
        public static string SortDataTableColumnIndexDisplayName => ResourceManager.GetString(nameof(SortDataTableColumnIndexDisplayName), Culture);
        public static string SortDataTableColumnNameDisplayName => ResourceManager.GetString(nameof(SortDataTableColumnNameDisplayName), Culture);
        public static string SortDataTableDataColumnDisplayName => ResourceManager.GetString(nameof(SortDataTableDataColumnDisplayName), Culture);
        public static string StartsWithOperationName => ResourceManager.GetString(nameof(StartsWithOperationName), Culture);
        public static string TextToLeftRight_ColonSeparator => ResourceManager.GetString(nameof(TextToLeftRight_ColonSeparator), Culture);
        public static string TextToLeftRight_CommaSeparator => ResourceManager.GetString(nameof(TextToLeftRight_CommaSeparator), Culture);
        public static string TextToLeftRight_EqualsSignSeparator => ResourceManager.GetString(nameof(TextToLeftRight_EqualsSignSeparator), Culture);
        public static string TextToLeftRight_NewLineSeparator => ResourceManager.GetString(nameof(TextToLeftRight_NewLineSeparator), Culture);
        public static string TextToLeftRight_SemiColonSeparator => ResourceManager.GetString(nameof(TextToLeftRight_SemiColonSeparator), Culture);
        public static string TextToLeftRight_SpaceSeparator => ResourceManager.GetString(nameof(TextToLeftRight_SpaceSeparator), Culture);
        public static string TextToLeftRight_TabSeparator => ResourceManager.GetString(nameof(TextToLeftRight_TabSeparator), Culture);
        public static string USDateOperationName => ResourceManager.GetString(nameof(USDateOperationName), Culture);
        public static string USPhoneOperationName => ResourceManager.GetString(nameof(USPhoneOperationName), Culture);
        public static string UiPath_Metadata_ForEach_Item_DisplayName => ResourceManager.GetString(nameof(UiPath_Metadata_ForEach_Item_DisplayName), Culture);
        public static string UiPath_Metadata_ForEach_Item_InvalidName => ResourceManager.GetString(nameof(UiPath_Metadata_ForEach_Item_InvalidName), Culture);
        public static string UrlOperationName => ResourceManager.GetString(nameof(UrlOperationName), Culture);
        public static string WhitespaceOperationName => ResourceManager.GetString(nameof(WhitespaceOperationName), Culture);
        public static string ZeroOrOneQuantifierName => ResourceManager.GetString(nameof(ZeroOrOneQuantifierName), Culture);
        public static string LiteralExplanation => ResourceManager.GetString(nameof(LiteralExplanation), Culture);
        public static string DigitExplanation => ResourceManager.GetString(nameof(DigitExplanation), Culture);
        public static string OneOfExplanation => ResourceManager.GetString(nameof(OneOfExplanation), Culture);
        public static string NotOneOfExplanation => ResourceManager.GetString(nameof(NotOneOfExplanation), Culture);
        public static string AnythingExplanation => ResourceManager.GetString(nameof(AnythingExplanation), Culture);
        public static string AnyWordCharacterExplanation => ResourceManager.GetString(nameof(AnyWordCharacterExplanation), Culture);
        public static string WhitespaceExplanation => ResourceManager.GetString(nameof(WhitespaceExplanation), Culture);
        public static string StartsWithExplanation => ResourceManager.GetString(nameof(StartsWithExplanation), Culture);
        public static string EndsWithExplanation => ResourceManager.GetString(nameof(EndsWithExplanation), Culture);
        public static string AdvancedExplanation => ResourceManager.GetString(nameof(AdvancedExplanation), Culture);
        public static string EmailExplanation => ResourceManager.GetString(nameof(EmailExplanation), Culture);
        public static string UrlExplanation => ResourceManager.GetString(nameof(UrlExplanation), Culture);
        public static string USDateExplanation => ResourceManager.GetString(nameof(USDateExplanation), Culture);
        public static string USPhoneExplanation => ResourceManager.GetString(nameof(USPhoneExplanation), Culture);
        public static string Activity_Preview_DisplayName => ResourceManager.GetString(nameof(Activity_Preview_DisplayName), Culture);
        public static string DateTime_SourceDisplayName => ResourceManager.GetString(nameof(DateTime_SourceDisplayName), Culture);
        public static string DateTime_UnitOfTimeSeconds => ResourceManager.GetString(nameof(DateTime_UnitOfTimeSeconds), Culture);
        public static string DateTime_UnitOfTimeMinutes => ResourceManager.GetString(nameof(DateTime_UnitOfTimeMinutes), Culture);
        public static string DateTime_UnitOfTimeHours => ResourceManager.GetString(nameof(DateTime_UnitOfTimeHours), Culture);
        public static string DateTime_UnitOfTimeDays => ResourceManager.GetString(nameof(DateTime_UnitOfTimeDays), Culture);
        public static string DateTime_UnitOfTimeDayOfTheWeek => ResourceManager.GetString(nameof(DateTime_UnitOfTimeDayOfTheWeek), Culture);
        public static string DateTime_UnitOfTimeWeeks => ResourceManager.GetString(nameof(DateTime_UnitOfTimeWeeks), Culture);
        public static string DateTime_UnitOfTimeMonths => ResourceManager.GetString(nameof(DateTime_UnitOfTimeMonths), Culture);
        public static string DateTime_UnitOfTimeYears => ResourceManager.GetString(nameof(DateTime_UnitOfTimeYears), Culture);
        public static string DateTime_UnitOfTimeSeconds_Plural => ResourceManager.GetString(nameof(DateTime_UnitOfTimeSeconds_Plural), Culture);
        public static string DateTime_UnitOfTimeMinutes_Plural => ResourceManager.GetString(nameof(DateTime_UnitOfTimeMinutes_Plural), Culture);
        public static string DateTime_UnitOfTimeHours_Plural => ResourceManager.GetString(nameof(DateTime_UnitOfTimeHours_Plural), Culture);
        public static string DateTime_UnitOfTimeDays_Plural => ResourceManager.GetString(nameof(DateTime_UnitOfTimeDays_Plural), Culture);
        public static string DateTime_UnitOfTimeWeeks_Plural => ResourceManager.GetString(nameof(DateTime_UnitOfTimeWeeks_Plural), Culture);
        public static string DateTime_UnitOfTimeMonths_Plural => ResourceManager.GetString(nameof(DateTime_UnitOfTimeMonths_Plural), Culture);
        public static string DateTime_UnitOfTimeYears_Plural => ResourceManager.GetString(nameof(DateTime_UnitOfTimeYears_Plural), Culture);
        public static string ExtractText_BetweenStrings_FirstMatchDisplayName => ResourceManager.GetString(nameof(ExtractText_BetweenStrings_FirstMatchDisplayName), Culture);
        public static string ExtractText_BetweenStrings_FirstMatchTooltip => ResourceManager.GetString(nameof(ExtractText_BetweenStrings_FirstMatchTooltip), Culture);
        public static string ExtractText_BetweenStrings_ResultsDisplayName => ResourceManager.GetString(nameof(ExtractText_BetweenStrings_ResultsDisplayName), Culture);
        public static string ExtractText_BetweenStrings_ResultsTooltip => ResourceManager.GetString(nameof(ExtractText_BetweenStrings_ResultsTooltip), Culture);
        public static string ExtractText_Email_FirstMatchDisplayName => ResourceManager.GetString(nameof(ExtractText_Email_FirstMatchDisplayName), Culture);
        public static string ExtractText_Email_FirstMatchTooltip => ResourceManager.GetString(nameof(ExtractText_Email_FirstMatchTooltip), Culture);
        public static string ExtractText_Email_ResultsDisplayName => ResourceManager.GetString(nameof(ExtractText_Email_ResultsDisplayName), Culture);
        public static string ExtractText_Email_ResultsTooltip => ResourceManager.GetString(nameof(ExtractText_Email_ResultsTooltip), Culture);
        public static string ExtractText_URLs_FirstMatchDisplayName => ResourceManager.GetString(nameof(ExtractText_URLs_FirstMatchDisplayName), Culture);
        public static string ExtractText_URLs_FirstMatchTooltip => ResourceManager.GetString(nameof(ExtractText_URLs_FirstMatchTooltip), Culture);
        public static string ExtractText_URLs_ResultsDisplayName => ResourceManager.GetString(nameof(ExtractText_URLs_ResultsDisplayName), Culture);
        public static string ExtractText_URLs_ResultsTooltip => ResourceManager.GetString(nameof(ExtractText_URLs_ResultsTooltip), Culture);
        public static string ExtractText_FromHTML_ResultDisplayName => ResourceManager.GetString(nameof(ExtractText_FromHTML_ResultDisplayName), Culture);
        public static string ExtractText_FromHTML_ResultTooltip => ResourceManager.GetString(nameof(ExtractText_FromHTML_ResultTooltip), Culture);
        public static string StandardDateTimeFormat_ShortDatePatternName => ResourceManager.GetString(nameof(StandardDateTimeFormat_ShortDatePatternName), Culture);
        public static string StandardDateTimeFormat_LongDatePatternName => ResourceManager.GetString(nameof(StandardDateTimeFormat_LongDatePatternName), Culture);
        public static string StandardDateTimeFormat_FullDateTimePatternName_ShortTime => ResourceManager.GetString(nameof(StandardDateTimeFormat_FullDateTimePatternName_ShortTime), Culture);
        public static string StandardDateTimeFormat_FullDateTimePatternName_LongTime => ResourceManager.GetString(nameof(StandardDateTimeFormat_FullDateTimePatternName_LongTime), Culture);
        public static string StandardDateTimeFormat_GeneralDateTimePatternName_ShortTime => ResourceManager.GetString(nameof(StandardDateTimeFormat_GeneralDateTimePatternName_ShortTime), Culture);
        public static string StandardDateTimeFormat_GeneralDateTimePatternName_LongTime => ResourceManager.GetString(nameof(StandardDateTimeFormat_GeneralDateTimePatternName_LongTime), Culture);
        public static string StandardDateTimeFormat_MonthDayDateTimePatternName => ResourceManager.GetString(nameof(StandardDateTimeFormat_MonthDayDateTimePatternName), Culture);
        public static string StandardDateTimeFormat_RoundTripDateTimePatternName => ResourceManager.GetString(nameof(StandardDateTimeFormat_RoundTripDateTimePatternName), Culture);
        public static string StandardDateTimeFormat_RFC1123DateTimePatternName => ResourceManager.GetString(nameof(StandardDateTimeFormat_RFC1123DateTimePatternName), Culture);
        public static string StandardDateTimeFormat_SortableDatePatternName => ResourceManager.GetString(nameof(StandardDateTimeFormat_SortableDatePatternName), Culture);
        public static string StandardDateTimeFormat_ShortTimePatternName => ResourceManager.GetString(nameof(StandardDateTimeFormat_ShortTimePatternName), Culture);
        public static string StandardDateTimeFormat_LongTimeDatePatternName => ResourceManager.GetString(nameof(StandardDateTimeFormat_LongTimeDatePatternName), Culture);
        public static string StandardDateTimeFormat_UniversalSortableDatePatternName => ResourceManager.GetString(nameof(StandardDateTimeFormat_UniversalSortableDatePatternName), Culture);
        public static string StandardDateTimeFormat_UniversalFullDatePatternName => ResourceManager.GetString(nameof(StandardDateTimeFormat_UniversalFullDatePatternName), Culture);
        public static string StandardDateTimeFormat_YearMonthDatePatternName => ResourceManager.GetString(nameof(StandardDateTimeFormat_YearMonthDatePatternName), Culture);
        public static string TextHandlingActivities_PreviewNotAvailableForExpressions => ResourceManager.GetString(nameof(TextHandlingActivities_PreviewNotAvailableForExpressions), Culture);
        public static string TextHandlingActivities_PreviewNotAvailableNoResults => ResourceManager.GetString(nameof(TextHandlingActivities_PreviewNotAvailableNoResults), Culture);
        public static string TextHandlingActivities_SourceDisplayName => ResourceManager.GetString(nameof(TextHandlingActivities_SourceDisplayName), Culture);
        public static string AllowDBNull => ResourceManager.GetString(nameof(AllowDBNull), Culture);
        public static string AutoIncrement => ResourceManager.GetString(nameof(AutoIncrement), Culture);
        public static string MaxLength => ResourceManager.GetString(nameof(MaxLength), Culture);
        public static string Unique => ResourceManager.GetString(nameof(Unique), Culture);
        public static string Encoding => ResourceManager.GetString(nameof(Encoding), Culture);
        public static string FilterRowsMode => ResourceManager.GetString(nameof(FilterRowsMode), Culture);
        public static string Timeout => ResourceManager.GetString(nameof(Timeout), Culture);
        public static string Level => ResourceManager.GetString(nameof(Level), Culture);
        public static string Buttons => ResourceManager.GetString(nameof(Buttons), Culture);
        public static string TopMost => ResourceManager.GetString(nameof(TopMost), Culture);
        public static string RelativeEndpoint => ResourceManager.GetString(nameof(RelativeEndpoint), Culture);
        public static string NumberOfRetries => ResourceManager.GetString(nameof(NumberOfRetries), Culture);
        public static string RetryInterval => ResourceManager.GetString(nameof(RetryInterval), Culture);
    }
}
