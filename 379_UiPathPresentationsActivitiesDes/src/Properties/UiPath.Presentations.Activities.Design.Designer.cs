namespace UiPath.Presentations.Activities.Design.Properties {
    /// <summary>
    ///    Ресурс за търсене на преведени низове и т.н.
    /// </summary>
    // Този клас е създаден автоматично от класа StronglyTypedResourceBuilder
    // чрез инструмент като ResGen или Visual Studio.
    // За да добавите или премахнете член, редактирайте .ResX файла след това стартирайте отново ResGen
    // с опцията /str или пребuildнете своя VS проект.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class UiPath_Presentations_Activities_Design {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UiPath_Presentations_Activities_Design() {
        }
        
        /// <summary>
        ///   Връща кеширания ResourceManager екземпляр, използван от този клас.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.Presentations.Activities.Design.Properties.UiPath.Presentations.Activities.Design", typeof(UiPath_Presentations_Activities_Design).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Презаписва свойството CurrentUICulture на текущия нишка за всички
        ///   търсения на ресурси, използващи този силно зададен ресурсен клас.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

		public static string a {
            get {
                return ResourceManager.GetString("a", resourceCulture);
            }
        }
        
        public static string Activity_AddTextToSlide_Property_ClearExistingText_Label {
            get {
                return ResourceManager.GetString("Activity_AddTextToSlide_Property_ClearExistingText_Label", resourceCulture);
            }
        }
        
        public static string Activity_AddTextToSlide_Property_ClearExistingText_Tooltip {
            get {
                return ResourceManager.GetString("Activity_AddTextToSlide_Property_ClearExistingText_Tooltip", resourceCulture);
            }
        }
        
        public static string Activity_FindAndReplaceTextInPresentation_ReplaceAll_Tooltip {
            get {
                return ResourceManager.GetString("Activity_FindAndReplaceTextInPresentation_ReplaceAll_Tooltip", resourceCulture);
            }
        }
        
        public static string AddSensitivityLabel_DisplayName {
            get {
                return ResourceManager.GetString("AddSensitivityLabel_DisplayName", resourceCulture);
            }
        }
        
        public static string AddSensitivityLabel_PresentationDescription {
            get {
                return ResourceManager.GetString("AddSensitivityLabel_PresentationDescription", resourceCulture);
            }
        }
        
        public static string AddSensitivityLabel_PresentationDisplayName {
            get {
                return ResourceManager.GetString("AddSensitivityLabel_PresentationDisplayName", resourceCulture);
            }
        }
        
        public static string AddSensitivityLabel_SensitivityLabelDescription {
            get {
                return ResourceManager.GetString("AddSensitivityLabel_SensitivityLabelDescription", resourceCulture);
            }
        }
        
        public static string AddSensitivityLabel_SensitivityLabelDisplayName {
            get {
                return ResourceManager.GetString("AddSensitivityLabel_SensitivityLabelDisplayName", resourceCulture);
            }
        }
        
        public static string AllFilesFilter {
            get {
                return ResourceManager.GetString("AllFilesFilter", resourceCulture);
            }
        }
        
        public static string AllMediaFilter {
            get {
                return ResourceManager.GetString("AllMediaFilter", resourceCulture);
            }
        }
        
        public static string AskToSelectPresentationTemplate_Message {
            get {
                return ResourceManager.GetString("AskToSelectPresentationTemplate_Message", resourceCulture);
            }
        }
        
        public static string AskToSelectPresentationTemplate_Title {
            get {
                return ResourceManager.GetString("AskToSelectPresentationTemplate_Title", resourceCulture);
            }
        }
        
        public static string AudioFilter {
            get {
                return ResourceManager.GetString("AudioFilter", resourceCulture);
            }
        }
        
        public static string AutocompleNotSupportedForThisFileType {
            get {
                return ResourceManager.GetString("AutocompleNotSupportedForThisFileType", resourceCulture);
            }
        }
        
        public static string BrowseForFile {
            get {
                return ResourceManager.GetString("BrowseForFile", resourceCulture);
            }
        }
        
        public static string BusinessSubCategoryName {
            get {
                return ResourceManager.GetString("BusinessSubCategoryName", resourceCulture);
            }
        }
        
        public static string CategoryAppIntegration {
            get {
                return ResourceManager.GetString("CategoryAppIntegration", resourceCulture);
            }
        }
        
        public static string CategoryCrossPlatform {
            get {
                return ResourceManager.GetString("CategoryCrossPlatform", resourceCulture);
            }
        }
        
        public static string CategoryFile {
            get {
                return ResourceManager.GetString("CategoryFile", resourceCulture);
            }
        }
        
        public static string CategoryPowerPoint {
            get {
                return ResourceManager.GetString("CategoryPowerPoint", resourceCulture);
            }
        }
        
        public static string CategoryPowerPointDocument {
            get {
                return ResourceManager.GetString("CategoryPowerPointDocument", resourceCulture);
            }
        }
        
        public static string CategorySystem {
            get {
                return ResourceManager.GetString("CategorySystem", resourceCulture);
            }
        }
        
        public static string CopyPasteSlide_Description {
            get {
                return ResourceManager.GetString("CopyPasteSlide_Description", resourceCulture);
            }
        }
        
        public static string CopyPasteSlide_DestinationPresentation {
            get {
                return ResourceManager.GetString("CopyPasteSlide_DestinationPresentation", resourceCulture);
            }
        }
        
        public static string CopyPasteSlide_DestinationPresentationDescription {
            get {
                return ResourceManager.GetString("CopyPasteSlide_DestinationPresentationDescription", resourceCulture);
            }
        }
        
        public static string CopyPasteSlide_DisplayName {
            get {
                return ResourceManager.GetString("CopyPasteSlide_DisplayName", resourceCulture);
            }
        }
        
        public static string CopyPasteSlide_Move {
            get {
                return ResourceManager.GetString("CopyPasteSlide_Move", resourceCulture);
            }
        }
        
        public static string CopyPasteSlide_MoveDescription {
            get {
                return ResourceManager.GetString("CopyPasteSlide_MoveDescription", resourceCulture);
            }
        }
        
        public static string CopyPasteSlide_SlideToCopy {
            get {
                return ResourceManager.GetString("CopyPasteSlide_SlideToCopy", resourceCulture);
            }
        }
        
        public static string CopyPasteSlide_SlideToCopyDescription {
            get {
                return ResourceManager.GetString("CopyPasteSlide_SlideToCopyDescription", resourceCulture);
            }
        }
        
        public static string CopyPasteSlide_SourcePresentation {
            get {
                return ResourceManager.GetString("CopyPasteSlide_SourcePresentation", resourceCulture);
            }
        }
        
        public static string CopyPasteSlide_SourcePresentationDescription {
            get {
                return ResourceManager.GetString("CopyPasteSlide_SourcePresentationDescription", resourceCulture);
            }
        }
        
        public static string CopyPasteSlide_WhereToInsert {
            get {
                return ResourceManager.GetString("CopyPasteSlide_WhereToInsert", resourceCulture);
            }
        }
        
        public static string CopyPasteSlide_WhereToInsertDescription {
            get {
                return ResourceManager.GetString("CopyPasteSlide_WhereToInsertDescription", resourceCulture);
            }
        }
        
        public static string DeleteSlide {
            get {
                return ResourceManager.GetString("DeleteSlide", resourceCulture);
            }
        }
        
        public static string DeleteSlide_DeletePosition {
            get {
                return ResourceManager.GetString("DeleteSlide_DeletePosition", resourceCulture);
            }
        }
        
        public static string DeleteSlide_DeletePositionDescription {
            get {
                return ResourceManager.GetString("DeleteSlide_DeletePositionDescription", resourceCulture);
            }
        }
        
        public static string DeleteSlide_DeletePositionHint {
            get {
                return ResourceManager.GetString("DeleteSlide_DeletePositionHint", resourceCulture);
            }
        }
        
        public static string DeleteSlide_Description {
            get {
                return ResourceManager.GetString("DeleteSlide_Description", resourceCulture);
            }
        }
        
        public static string DeleteSlide_PresentationDescription {
            get {
                return ResourceManager.GetString("DeleteSlide_PresentationDescription", resourceCulture);
            }
        }
        
        public static string DeleteSlide_PresentationFile {
            get {
                return ResourceManager.GetString("DeleteSlide_PresentationFile", resourceCulture);
            }
        }
        
        public static string DeleteSlide_PresentationFileDescription {
            get {
                return ResourceManager.GetString("DeleteSlide_PresentationFileDescription", resourceCulture);
            }
        }
        
        public static string DeleteSlide_PresentationFileHint {
            get {
                return ResourceManager.GetString("DeleteSlide_PresentationFileHint", resourceCulture);
            }
        }
        
        public static string Do {
            get {
                return ResourceManager.GetString("Do", resourceCulture);
            }
        }
        
        public static string DoubleClickContent {
            get {
                return ResourceManager.GetString("DoubleClickContent", resourceCulture);
            }
        }
        
        public static string DoubleClickToExpandText {
            get {
                return ResourceManager.GetString("DoubleClickToExpandText", resourceCulture);
            }
        }
        
        public static string DropActivityHere {
            get {
                return ResourceManager.GetString("DropActivityHere", resourceCulture);
            }
        }
        
        public static string DuplicateVariableNameInChildren {
            get {
                return ResourceManager.GetString("DuplicateVariableNameInChildren", resourceCulture);
            }
        }
        
        public static string DuplicateVariableNameInParents {
            get {
                return ResourceManager.GetString("DuplicateVariableNameInParents", resourceCulture);
            }
        }
        
        public static string Exception_OpenLocationNotSupportedWithUrls {
            get {
                return ResourceManager.GetString("Exception_OpenLocationNotSupportedWithUrls", resourceCulture);
            }
        }
        
        public static string FilePathControlHintText {
            get {
                return ResourceManager.GetString("FilePathControlHintText", resourceCulture);
            }
        }
        
        public static string FilePathControlTitle {
            get {
                return ResourceManager.GetString("FilePathControlTitle", resourceCulture);
            }
        }
        
        public static string FilePathDescription {
            get {
                return ResourceManager.GetString("FilePathDescription", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_Description {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_Description", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_Found {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_Found", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_FoundDescription {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_FoundDescription", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_FoundHint {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_FoundHint", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_MatchCase {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_MatchCase", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_MatchCaseDescription {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_MatchCaseDescription", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_NumberOfReplacementsDescription {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_NumberOfReplacementsDescription", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_NumberOfReplacementsDisplayName {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_NumberOfReplacementsDisplayName", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_PresentationDescription {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_PresentationDescription", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_PresentationFile {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_PresentationFile", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_PresentationFileHint {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_PresentationFileHint", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_ReplaceAll {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_ReplaceAll", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_ReplaceWith {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_ReplaceWith", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_ReplaceWithDescription {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_ReplaceWithDescription", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_ReplaceWithHint {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_ReplaceWithHint", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_SearchFor {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_SearchFor", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_SearchForDescription {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_SearchForDescription", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_SearchForHint {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_SearchForHint", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_WholeWordsOnly {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_WholeWordsOnly", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentation_WholeWordsOnlyDescription {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentation_WholeWordsOnlyDescription", resourceCulture);
            }
        }
        
        public static string FindAndReplaceTextInPresentationDesigner_DisplayName {
            get {
                return ResourceManager.GetString("FindAndReplaceTextInPresentationDesigner_DisplayName", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_ActivityTitle {
            get {
                return ResourceManager.GetString("FormatSlideContent_ActivityTitle", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_ActivtyDescription {
            get {
                return ResourceManager.GetString("FormatSlideContent_ActivtyDescription", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_AddModificationButtonLabel {
            get {
                return ResourceManager.GetString("FormatSlideContent_AddModificationButtonLabel", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_ChangeShapeNameModification_NewNameProperty {
            get {
                return ResourceManager.GetString("FormatSlideContent_ChangeShapeNameModification_NewNameProperty", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_ChangeShapeNameModification_NewNamePropertyDescription {
            get {
                return ResourceManager.GetString("FormatSlideContent_ChangeShapeNameModification_NewNamePropertyDescription", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_ChangeShapeNameSlideModification_ActivityTitle {
            get {
                return ResourceManager.GetString("FormatSlideContent_ChangeShapeNameSlideModification_ActivityTitle", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_FontSizeModification_ActivityTitle {
            get {
                return ResourceManager.GetString("FormatSlideContent_FontSizeModification_ActivityTitle", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_FontSizeModification_FontSizeProperty {
            get {
                return ResourceManager.GetString("FormatSlideContent_FontSizeModification_FontSizeProperty", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_FontSizeModification_FontSizePropertyDescription {
            get {
                return ResourceManager.GetString("FormatSlideContent_FontSizeModification_FontSizePropertyDescription", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_ModificationsAreaHint {
            get {
                return ResourceManager.GetString("FormatSlideContent_ModificationsAreaHint", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_PresentationProperty {
            get {
                return ResourceManager.GetString("FormatSlideContent_PresentationProperty", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_PresentationPropertyDescription {
            get {
                return ResourceManager.GetString("FormatSlideContent_PresentationPropertyDescription", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_ShapeNameProperty {
            get {
                return ResourceManager.GetString("FormatSlideContent_ShapeNameProperty", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_ShapeNamePropertyDescription {
            get {
                return ResourceManager.GetString("FormatSlideContent_ShapeNamePropertyDescription", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_SlideIndexProperty {
            get {
                return ResourceManager.GetString("FormatSlideContent_SlideIndexProperty", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_SlideIndexPropertyDescription {
            get {
                return ResourceManager.GetString("FormatSlideContent_SlideIndexPropertyDescription", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_ZIndexModification_ActionProperty {
            get {
                return ResourceManager.GetString("FormatSlideContent_ZIndexModification_ActionProperty", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_ZIndexModification_ActionPropertyDescription {
            get {
                return ResourceManager.GetString("FormatSlideContent_ZIndexModification_ActionPropertyDescription", resourceCulture);
            }
        }
        
        public static string FormatSlideContent_ZIndexModification_ActivityTitle {
            get {
                return ResourceManager.GetString("FormatSlideContent_ZIndexModification_ActivityTitle", resourceCulture);
            }
        }
        
        public static string Generic_SelectFileDialogDefaultTitle {
            get {
                return ResourceManager.GetString("Generic_SelectFileDialogDefaultTitle", resourceCulture);
            }
        }
        
        public static string GetSensitivityLabel_DisplayName {
            get {
                return ResourceManager.GetString("GetSensitivityLabel_DisplayName", resourceCulture);
            }
        }
        
        public static string GetSensitivityLabel_PresentationDescription {
            get {
                return ResourceManager.GetString("GetSensitivityLabel_PresentationDescription", resourceCulture);
            }
        }
        
        public static string GetSensitivityLabel_PresentationDisplayName {
            get {
                return ResourceManager.GetString("GetSensitivityLabel_PresentationDisplayName", resourceCulture);
            }
        }
        
        public static string GetSensitivityLabel_SensitivityLabelDescription {
            get {
                return ResourceManager.GetString("GetSensitivityLabel_SensitivityLabelDescription", resourceCulture);
            }
        }
        
        public static string GetSensitivityLabel_SensitivityLabelDisplayName {
            get {
                return ResourceManager.GetString("GetSensitivityLabel_SensitivityLabelDisplayName", resourceCulture);
            }
        }
        
        public static string ImageFilter {
            get {
                return ResourceManager.GetString("ImageFilter", resourceCulture);
            }
        }
        
        public static string InsertFile_Description {
            get {
                return ResourceManager.GetString("InsertFile_Description", resourceCulture);
            }
        }
        
        public static string InsertFile_DisplayName {
            get {
                return ResourceManager.GetString("InsertFile_DisplayName", resourceCulture);
            }
        }
        
        public static string InsertFile_FileLabel {
            get {
                return ResourceManager.GetString("InsertFile_FileLabel", resourceCulture);
            }
        }
        
        public static string InsertFile_FileLabelDescription {
            get {
                return ResourceManager.GetString("InsertFile_FileLabelDescription", resourceCulture);
            }
        }
        
        public static string InsertFile_FileLabelHint {
            get {
                return ResourceManager.GetString("InsertFile_FileLabelHint", resourceCulture);
            }
        }
        
        public static string InsertFile_FilePath {
            get {
                return ResourceManager.GetString("InsertFile_FilePath", resourceCulture);
            }
        }
        
        public static string InsertFile_FilePathDescription {
            get {
                return ResourceManager.GetString("InsertFile_FilePathDescription", resourceCulture);
            }
        }
        
        public static string InsertFile_FilePathHint {
            get {
                return ResourceManager.GetString("InsertFile_FilePathHint", resourceCulture);
            }
        }
        
        public static string InsertFile_NewShapeName {
            get {
                return ResourceManager.GetString("InsertFile_NewShapeName", resourceCulture);
            }
        }
        
        public static string InsertFile_NewShapeNameDescription {
            get {
                return ResourceManager.GetString("InsertFile_NewShapeNameDescription", resourceCulture);
            }
        }
        
        public static string InsertFile_NewShapeNameHint {
            get {
                return ResourceManager.GetString("InsertFile_NewShapeNameHint", resourceCulture);
            }
        }
        
        public static string InsertFile_PlaceholderShape {
            get {
                return ResourceManager.GetString("InsertFile_PlaceholderShape", resourceCulture);
            }
        }
        
        public static string InsertFile_PlaceholderShapeDescription {
            get {
                return ResourceManager.GetString("InsertFile_PlaceholderShapeDescription", resourceCulture);
            }
        }
        
        public static string InsertFile_PlaceholderShapeHint {
            get {
                return ResourceManager.GetString("InsertFile_PlaceholderShapeHint", resourceCulture);
            }
        }
        
        public static string InsertFile_PresentationFile {
            get {
                return ResourceManager.GetString("InsertFile_PresentationFile", resourceCulture);
            }
        }
        
        public static string InsertFile_PresentationFileDescription {
            get {
                return ResourceManager.GetString("InsertFile_PresentationFileDescription", resourceCulture);
            }
        }
        
        public static string InsertFile_PresentationFileHint {
            get {
                return ResourceManager.GetString("InsertFile_PresentationFileHint", resourceCulture);
            }
        }
        
        public static string InsertFile_SlideIndex {
            get {
                return ResourceManager.GetString("InsertFile_SlideIndex", resourceCulture);
            }
        }
        
        public static string InsertFile_SlideIndexDescription {
            get {
                return ResourceManager.GetString("InsertFile_SlideIndexDescription", resourceCulture);
            }
        }
        
        public static string InsertFile_SlideIndexHint {
            get {
                return ResourceManager.GetString("InsertFile_SlideIndexHint", resourceCulture);
            }
        }
        
        public static string InsertSlide {
            get {
                return ResourceManager.GetString("InsertSlide", resourceCulture);
            }
        }
        
        public static string InsertSlide_Description {
            get {
                return ResourceManager.GetString("InsertSlide_Description", resourceCulture);
            }
        }
        
        public static string InsertSlide_Index {
            get {
                return ResourceManager.GetString("InsertSlide_Index", resourceCulture);
            }
        }
        
        public static string InsertSlide_IndexDescription {
            get {
                return ResourceManager.GetString("InsertSlide_IndexDescription", resourceCulture);
            }
        }
        
        public static string InsertSlide_InsertAt {
            get {
                return ResourceManager.GetString("InsertSlide_InsertAt", resourceCulture);
            }
        }
        
        public static string InsertSlide_InsertAtDescription {
            get {
                return ResourceManager.GetString("InsertSlide_InsertAtDescription", resourceCulture);
            }
        }
        
        public static string InsertSlide_InsertPosition {
            get {
                return ResourceManager.GetString("InsertSlide_InsertPosition", resourceCulture);
            }
        }
        
        public static string InsertSlide_InsertPositionDescription {
            get {
                return ResourceManager.GetString("InsertSlide_InsertPositionDescription", resourceCulture);
            }
        }
        
        public static string InsertSlide_InsertPositionHint {
            get {
                return ResourceManager.GetString("InsertSlide_InsertPositionHint", resourceCulture);
            }
        }
        
        public static string InsertSlide_LayoutName {
            get {
                return ResourceManager.GetString("InsertSlide_LayoutName", resourceCulture);
            }
        }
        
        public static string InsertSlide_LayoutNameDescription {
            get {
                return ResourceManager.GetString("InsertSlide_LayoutNameDescription", resourceCulture);
            }
        }
        
        public static string InsertSlide_LayoutNameHint {
            get {
                return ResourceManager.GetString("InsertSlide_LayoutNameHint", resourceCulture);
            }
        }
        
        public static string InsertSlide_PresentationDescription {
            get {
                return ResourceManager.GetString("InsertSlide_PresentationDescription", resourceCulture);
            }
        }
        
        public static string InsertSlide_PresentationFile {
            get {
                return ResourceManager.GetString("InsertSlide_PresentationFile", resourceCulture);
            }
        }
        
        public static string InsertSlide_PresentationFileDescription {
            get {
                return ResourceManager.GetString("InsertSlide_PresentationFileDescription", resourceCulture);
            }
        }
        
        public static string InsertSlide_PresentationFileHint {
            get {
                return ResourceManager.GetString("InsertSlide_PresentationFileHint", resourceCulture);
            }
        }
        
        public static string InsertSlide_SaveNewSlideLabel {
            get {
                return ResourceManager.GetString("InsertSlide_SaveNewSlideLabel", resourceCulture);
            }
        }
        
        public static string InsertSlide_SaveNewSlideLabelDescription {
            get {
                return ResourceManager.GetString("InsertSlide_SaveNewSlideLabelDescription", resourceCulture);
            }
        }
        
        public static string InsertSlide_SlideMasterDescription {
            get {
                return ResourceManager.GetString("InsertSlide_SlideMasterDescription", resourceCulture);
            }
        }
        
        public static string InsertSlide_SlideMasterName {
            get {
                return ResourceManager.GetString("InsertSlide_SlideMasterName", resourceCulture);
            }
        }
        
        public static string InsertSlide_SlideMasterNameHint {
            get {
                return ResourceManager.GetString("InsertSlide_SlideMasterNameHint", resourceCulture);
            }
        }
        
        public static string InsertTextInPresentation_Description {
            get {
                return ResourceManager.GetString("InsertTextInPresentation_Description", resourceCulture);
            }
        }
        
        public static string InsertTextInPresentation_DisplayName {
            get {
                return ResourceManager.GetString("InsertTextInPresentation_DisplayName", resourceCulture);
            }
        }
        
        public static string InsertTextInPresentation_PresentationDescription {
            get {
                return ResourceManager.GetString("InsertTextInPresentation_PresentationDescription", resourceCulture);
            }
        }
        
        public static string InsertTextInPresentation_PresentationFile {
            get {
                return ResourceManager.GetString("InsertTextInPresentation_PresentationFile", resourceCulture);
            }
        }
        
        public static string InsertTextInPresentation_PresentationFileDescription {
            get {
                return ResourceManager.GetString("InsertTextInPresentation_PresentationFileDescription", resourceCulture);
            }
        }
        
        public static string InsertTextInPresentation_PresentationFileHint {
            get {
                return ResourceManager.GetString("InsertTextInPresentation_PresentationFileHint", resourceCulture);
            }
        }
        
        public static string InsertTextInPresentation_ShapeName {
            get {
                return ResourceManager.GetString("InsertTextInPresentation_ShapeName", resourceCulture);
            }
        }
        
        public static string InsertTextInPresentation_ShapeNameDescription {
            get {
                return ResourceManager.GetString("InsertTextInPresentation_ShapeNameDescription", resourceCulture);
            }
        }
        
        public static string InsertTextInPresentation_ShapeNameHint {
            get {
                return ResourceManager.GetString("InsertTextInPresentation_ShapeNameHint", resourceCulture);
            }
        }
        
        public static string InsertTextInPresentation_SlideIndex {
            get {
                return ResourceManager.GetString("InsertTextInPresentation_SlideIndex", resourceCulture);
            }
        }
        
        public static string InsertTextInPresentation_SlideIndexDescription {
            get {
                return ResourceManager.GetString("InsertTextInPresentation_SlideIndexDescription", resourceCulture);
            }
        }
        
        public static string InsertTextInPresentation_SlideIndexHint {
            get {
                return ResourceManager.GetString("InsertTextInPresentation_SlideIndexHint", resourceCulture);
            }
        }
        
        public static string InsertTextInPresentation_Text {
            get {
                return ResourceManager.GetString("InsertTextInPresentation_Text", resourceCulture);
            }
        }
        
        public static string InsertTextInPresentation_TextDescription {
            get {
                return ResourceManager.GetString("InsertTextInPresentation_TextDescription", resourceCulture);
            }
        }
        
        public static string InsertTextInPresentation_TextHint {
            get {
                return ResourceManager.GetString("InsertTextInPresentation_TextHint", resourceCulture);
            }
        }
        
        public static string InvalidVariableName {
            get {
                return ResourceManager.GetString("InvalidVariableName", resourceCulture);
            }
        }
        
        public static string OpenPowerPointFile_PathNotFound {
            get {
                return ResourceManager.GetString("OpenPowerPointFile_PathNotFound", resourceCulture);
            }
        }
        
        public static string OpenPresentation_FileTemplate {
            get {
                return ResourceManager.GetString("OpenPresentation_FileTemplate", resourceCulture);
            }
        }
        
        public static string OutputDisplayName {
            get {
                return ResourceManager.GetString("OutputDisplayName", resourceCulture);
            }
        }
        
        public static string PasteIntoSlide_Description {
            get {
                return ResourceManager.GetString("PasteIntoSlide_Description", resourceCulture);
            }
        }
        
        public static string PasteIntoSlide_DisplayName {
            get {
                return ResourceManager.GetString("PasteIntoSlide_DisplayName", resourceCulture);
            }
        }
        
        public static string PasteIntoSlide_NewShapeName {
            get {
                return ResourceManager.GetString("PasteIntoSlide_NewShapeName", resourceCulture);
            }
        }
        
        public static string PasteIntoSlide_NewShapeNameDescription {
            get {
                return ResourceManager.GetString("PasteIntoSlide_NewShapeNameDescription", resourceCulture);
            }
        }
        
        public static string PasteIntoSlide_NewShapeNameHint {
            get {
                return ResourceManager.GetString("PasteIntoSlide_NewShapeNameHint", resourceCulture);
            }
        }
        
        public static string PasteIntoSlide_PresentationFile {
            get {
                return ResourceManager.GetString("PasteIntoSlide_PresentationFile", resourceCulture);
            }
        }
        
        public static string PasteIntoSlide_PresentationFileDescription {
            get {
                return ResourceManager.GetString("PasteIntoSlide_PresentationFileDescription", resourceCulture);
            }
        }
        
        public static string PasteIntoSlide_PresentationFileHint {
            get {
                return ResourceManager.GetString("PasteIntoSlide_PresentationFileHint", resourceCulture);
            }
        }
        
        public static string PasteIntoSlide_ShapeName {
            get {
                return ResourceManager.GetString("PasteIntoSlide_ShapeName", resourceCulture);
            }
        }
        
        public static string PasteIntoSlide_ShapeNameDescription {
            get {
                return ResourceManager.GetString("PasteIntoSlide_ShapeNameDescription", resourceCulture);
            }
        }
        
        public static string PasteIntoSlide_ShapeNameHint {
            get {
                return ResourceManager.GetString("PasteIntoSlide_ShapeNameHint", resourceCulture);
            }
        }
        
        public static string PasteIntoSlide_SlideIndex {
            get {
                return ResourceManager.GetString("PasteIntoSlide_SlideIndex", resourceCulture);
            }
        }
        
        public static string PasteIntoSlide_SlideIndexDescription {
            get {
                return ResourceManager.GetString("PasteIntoSlide_SlideIndexDescription", resourceCulture);
            }
        }
        
        public static string PasteIntoSlide_SlideIndexHint {
            get {
                return ResourceManager.GetString("PasteIntoSlide_SlideIndexHint", resourceCulture);
            }
        }
        
        public static string PdfFilter {
            get {
                return ResourceManager.GetString("PdfFilter", resourceCulture);
            }
        }
        
        public static string PowerPointActivityCategoryDescription {
            get {
                return ResourceManager.GetString("PowerPointActivityCategoryDescription", resourceCulture);
            }
        }
        
        public static string PowerPointActivityCategoryId {
            get {
                return ResourceManager.GetString("PowerPointActivityCategoryId", resourceCulture);
            }
        }
        
        public static string PowerPointActivityCategoryLabel {
            get {
                return ResourceManager.GetString("PowerPointActivityCategoryLabel", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_ActionsCountFormat {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_ActionsCountFormat", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_AutoSave {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_AutoSave", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_AutoSaveDescription {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_AutoSaveDescription", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_AutoSaveToolTip {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_AutoSaveToolTip", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_CreateNewFile {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_CreateNewFile", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_CreateNewFileDescription {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_CreateNewFileDescription", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_CreateNewFileToolTip {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_CreateNewFileToolTip", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_Description {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_Description", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_EditPasswordDescription {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_EditPasswordDescription", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_FilePathDialogTitle {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_FilePathDialogTitle", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_PasswordDescription {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_PasswordDescription", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_PathHintNoQuotes {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_PathHintNoQuotes", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_PresentationFileTooltip {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_PresentationFileTooltip", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_PresentationPathDescription {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_PresentationPathDescription", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_ReadOnlyDescription {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_ReadOnlyDescription", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_ReferenceAsTooltip {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_ReferenceAsTooltip", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_SlideMasterTemplateFileTooltip {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_SlideMasterTemplateFileTooltip", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_TemplatePlaceHolder {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_TemplatePlaceHolder", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_ThemeFile {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_ThemeFile", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_ThemeFileToolTip {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_ThemeFileToolTip", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_Title {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_Title", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_UiAutomationProvider_CannotAttachToDocument {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_UiAutomationProvider_CannotAttachToDocument", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_UiAutomationProvider_FailedToAttachToPowerPoint {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_UiAutomationProvider_FailedToAttachToPowerPoint", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_UiAutomationProvider_PowerPointDocumentInfo {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_UiAutomationProvider_PowerPointDocumentInfo", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_UseFile {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_UseFile", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_UseSlideMasterTemplate {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_UseSlideMasterTemplate", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_VariableName {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_VariableName", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_VariableNameHint {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_VariableNameHint", resourceCulture);
            }
        }
        
        public static string PowerPointApplicationScope_VisibleDescription {
            get {
                return ResourceManager.GetString("PowerPointApplicationScope_VisibleDescription", resourceCulture);
            }
        }
        
        public static string PowerPointInjectedActionService_OpenFileLabel {
            get {
                return ResourceManager.GetString("PowerPointInjectedActionService_OpenFileLabel", resourceCulture);
            }
        }
        
        public static string PowerPointInjectedActionService_OpenFileLocationLabel {
            get {
                return ResourceManager.GetString("PowerPointInjectedActionService_OpenFileLocationLabel", resourceCulture);
            }
        }
        
        public static string PP_MTD_001_Name {
            get {
                return ResourceManager.GetString("PP_MTD_001_Name", resourceCulture);
            }
        }
        
        public static string PptDocument_BrowseForFile {
            get {
                return ResourceManager.GetString("PptDocument_BrowseForFile", resourceCulture);
            }
        }
        
        public static string PptDocument_FilePathDialogTitle {
            get {
                return ResourceManager.GetString("PptDocument_FilePathDialogTitle", resourceCulture);
            }
        }
        
        public static string PptDocument_PathHintNoQuotes {
            get {
                return ResourceManager.GetString("PptDocument_PathHintNoQuotes", resourceCulture);
            }
        }
        
        public static string PptDocument_PresentationFile {
            get {
                return ResourceManager.GetString("PptDocument_PresentationFile", resourceCulture);
            }
        }
        
        public static string PptDocument_PresentationFileDescription {
            get {
                return ResourceManager.GetString("PptDocument_PresentationFileDescription", resourceCulture);
            }
        }
        
        public static string PptDocument_PresentationFileHint {
            get {
                return ResourceManager.GetString("PptDocument_PresentationFileHint", resourceCulture);
            }
        }
        
        public static string PptDocument_SlideMasterTemplateFileTooltip {
            get {
                return ResourceManager.GetString("PptDocument_SlideMasterTemplateFileTooltip", resourceCulture);
            }
        }
        
        public static string PptDocument_ThemeFile {
            get {
                return ResourceManager.GetString("PptDocument_ThemeFile", resourceCulture);
            }
        }
        
        public static string PptDocumentDeleteSlide_DisplayName {
            get {
                return ResourceManager.GetString("PptDocumentDeleteSlide_DisplayName", resourceCulture);
            }
        }
        
        public static string PptDocumentFindAndReplaceTextInPresentationDesigner_DisplayName {
            get {
                return ResourceManager.GetString("PptDocumentFindAndReplaceTextInPresentationDesigner_DisplayName", resourceCulture);
            }
        }
        
        public static string PptDocumentFormatSlideContent_ActivityTitle {
            get {
                return ResourceManager.GetString("PptDocumentFormatSlideContent_ActivityTitle", resourceCulture);
            }
        }
        
        public static string PptDocumentFormatSlideContent_ChangeShapeNameSlideModification_ActivityTitle {
            get {
                return ResourceManager.GetString("PptDocumentFormatSlideContent_ChangeShapeNameSlideModification_ActivityTitle", resourceCulture);
            }
        }
        
        public static string PptDocumentFormatSlideContent_FontSizeModification_ActivityTitle {
            get {
                return ResourceManager.GetString("PptDocumentFormatSlideContent_FontSizeModification_ActivityTitle", resourceCulture);
            }
        }
        
        public static string PptDocumentFormatSlideContent_ZIndexModification_ActivityTitle {
            get {
                return ResourceManager.GetString("PptDocumentFormatSlideContent_ZIndexModification_ActivityTitle", resourceCulture);
            }
        }
        
        public static string PptDocumentInsertSlide_DisplayName {
            get {
                return ResourceManager.GetString("PptDocumentInsertSlide_DisplayName", resourceCulture);
            }
        }
        
        public static string PptDocumentInsertTextInPresentation_DisplayName {
            get {
                return ResourceManager.GetString("PptDocumentInsertTextInPresentation_DisplayName", resourceCulture);
            }
        }
        
        public static string PptDocumentInsertTextInPresentation_ShapeName {
            get {
                return ResourceManager.GetString("PptDocumentInsertTextInPresentation_ShapeName", resourceCulture);
            }
        }
        
        public static string PptDocumentInsertTextInPresentation_ShapeNameDescription {
            get {
                return ResourceManager.GetString("PptDocumentInsertTextInPresentation_ShapeNameDescription", resourceCulture);
            }
        }
        
        public static string PptDocumentInsertTextInPresentation_ShapeNameHint {
            get {
                return ResourceManager.GetString("PptDocumentInsertTextInPresentation_ShapeNameHint", resourceCulture);
            }
        }
        
        public static string PptDocumentInsertTextInPresentation_SlideIndex {
            get {
                return ResourceManager.GetString("PptDocumentInsertTextInPresentation_SlideIndex", resourceCulture);
            }
        }
        
        public static string PptDocumentInsertTextInPresentation_SlideIndexDescription {
            get {
                return ResourceManager.GetString("PptDocumentInsertTextInPresentation_SlideIndexDescription", resourceCulture);
            }
        }
        
        public static string PptDocumentInsertTextInPresentation_SlideIndexHint {
            get {
                return ResourceManager.GetString("PptDocumentInsertTextInPresentation_SlideIndexHint", resourceCulture);
            }
        }
        
        public static string PptDocumentInsertTextInPresentation_Text {
            get {
                return ResourceManager.GetString("PptDocumentInsertTextInPresentation_Text", resourceCulture);
            }
        }
        
        public static string PptDocumentInsertTextInPresentation_TextDescription {
            get {
                return ResourceManager.GetString("PptDocumentInsertTextInPresentation_TextDescription", resourceCulture);
            }
        }
        
        public static string PptDocumentInsertTextInPresentation_TextHint {
            get {
                return ResourceManager.GetString("PptDocumentInsertTextInPresentation_TextHint", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithDataTable_Behavior {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithDataTable_Behavior", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithDataTable_BehaviorDescription {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithDataTable_BehaviorDescription", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithDataTable_DisplayName {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithDataTable_DisplayName", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithDataTable_ExcludeHeaders {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithDataTable_ExcludeHeaders", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithDataTable_ExcludeHeadersDescription {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithDataTable_ExcludeHeadersDescription", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithDataTable_ShapeName {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithDataTable_ShapeName", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithDataTable_ShapeNameDescription {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithDataTable_ShapeNameDescription", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithDataTable_ShapeNameHint {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithDataTable_ShapeNameHint", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithDataTable_SlideIndex {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithDataTable_SlideIndex", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithDataTable_SlideIndexDescription {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithDataTable_SlideIndexDescription", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithDataTable_SlideIndexHint {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithDataTable_SlideIndexHint", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithDataTable_TableToInsert {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithDataTable_TableToInsert", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithDataTable_TableToInsertDescription {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithDataTable_TableToInsertDescription", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithDataTable_TableToInsertHint {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithDataTable_TableToInsertHint", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithMedia_DisplayName {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithMedia_DisplayName", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithMedia_Media {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithMedia_Media", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithMedia_MediaDescription {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithMedia_MediaDescription", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithMedia_MediaHint {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithMedia_MediaHint", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithMedia_ShapeName {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithMedia_ShapeName", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithMedia_ShapeNameDescription {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithMedia_ShapeNameDescription", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithMedia_ShapeNameHint {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithMedia_ShapeNameHint", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithMedia_SlideIndex {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithMedia_SlideIndex", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithMedia_SlideIndexDescription {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithMedia_SlideIndexDescription", resourceCulture);
            }
        }
        
        public static string PptDocumentReplaceShapeWithMedia_SlideIndexHint {
            get {
                return ResourceManager.GetString("PptDocumentReplaceShapeWithMedia_SlideIndexHint", resourceCulture);
            }
        }
        
        public static string PptxFilter {
            get {
                return ResourceManager.GetString("PptxFilter", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_Behavior {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_Behavior", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_BehaviorDescription {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_BehaviorDescription", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_Description {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_Description", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_DisplayName {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_DisplayName", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_ExcludeHeaders {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_ExcludeHeaders", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_ExcludeHeadersDescription {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_ExcludeHeadersDescription", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_PresentationFile {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_PresentationFile", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_PresentationFileDescription {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_PresentationFileDescription", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_PresentationFileHint {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_PresentationFileHint", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_ShapeName {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_ShapeName", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_ShapeNameDescription {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_ShapeNameDescription", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_ShapeNameHint {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_ShapeNameHint", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_SlideIndex {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_SlideIndex", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_SlideIndexDescription {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_SlideIndexDescription", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_SlideIndexHint {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_SlideIndexHint", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_TableToInsert {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_TableToInsert", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_TableToInsertDescription {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_TableToInsertDescription", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithDataTable_TableToInsertHint {
            get {
                return ResourceManager.GetString("ReplaceShapeWithDataTable_TableToInsertHint", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_Description {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_Description", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_DisplayName {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_DisplayName", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_FilePathDialogTitle {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_FilePathDialogTitle", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_Media {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_Media", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_MediaDescription {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_MediaDescription", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_MediaHint {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_MediaHint", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_PresentationDescription {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_PresentationDescription", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_PresentationFile {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_PresentationFile", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_PresentationFileDescription {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_PresentationFileDescription", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_PresentationFileHint {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_PresentationFileHint", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_ShapeName {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_ShapeName", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_ShapeNameDescription {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_ShapeNameDescription", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_ShapeNameHint {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_ShapeNameHint", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_SlideIndex {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_SlideIndex", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_SlideIndexDescription {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_SlideIndexDescription", resourceCulture);
            }
        }
        
        public static string ReplaceShapeWithMedia_SlideIndexHint {
            get {
                return ResourceManager.GetString("ReplaceShapeWithMedia_SlideIndexHint", resourceCulture);
            }
        }
        
        public static string RunMacro_AddArgumentHint {
            get {
                return ResourceManager.GetString("RunMacro_AddArgumentHint", resourceCulture);
            }
        }
        
        public static string RunMacro_AddArgumentLabel {
            get {
                return ResourceManager.GetString("RunMacro_AddArgumentLabel", resourceCulture);
            }
        }
        
        public static string RunMacro_AddMacroArgumentDescription {
            get {
                return ResourceManager.GetString("RunMacro_AddMacroArgumentDescription", resourceCulture);
            }
        }
        
        public static string RunMacro_ArgumentLabel {
            get {
                return ResourceManager.GetString("RunMacro_ArgumentLabel", resourceCulture);
            }
        }
        
        public static string RunMacro_ArgumentTitle {
            get {
                return ResourceManager.GetString("RunMacro_ArgumentTitle", resourceCulture);
            }
        }
        
        public static string RunMacro_ArgumentValueDescription {
            get {
                return ResourceManager.GetString("RunMacro_ArgumentValueDescription", resourceCulture);
            }
        }
        
        public static string RunMacro_Description {
            get {
                return ResourceManager.GetString("RunMacro_Description", resourceCulture);
            }
        }
        
        public static string RunMacro_MacroNameDescription {
            get {
                return ResourceManager.GetString("RunMacro_MacroNameDescription", resourceCulture);
            }
        }
        
        public static string RunMacro_MacroNameHint {
            get {
                return ResourceManager.GetString("RunMacro_MacroNameHint", resourceCulture);
            }
        }
        
        public static string RunMacro_MacroNameLabel {
            get {
                return ResourceManager.GetString("RunMacro_MacroNameLabel", resourceCulture);
            }
        }
        
        public static string RunMacro_MacroResultDescription {
            get {
                return ResourceManager.GetString("RunMacro_MacroResultDescription", resourceCulture);
            }
        }
        
        public static string RunMacro_MacroResultHint {
            get {
                return ResourceManager.GetString("RunMacro_MacroResultHint", resourceCulture);
            }
        }
        
        public static string RunMacro_MacroResultLabel {
            get {
                return ResourceManager.GetString("RunMacro_MacroResultLabel", resourceCulture);
            }
        }
        
        public static string RunMacro_PresentationNameDescription {
            get {
                return ResourceManager.GetString("RunMacro_PresentationNameDescription", resourceCulture);
            }
        }
        
        public static string RunMacro_PresentationNameHint {
            get {
                return ResourceManager.GetString("RunMacro_PresentationNameHint", resourceCulture);
            }
        }
        
        public static string RunMacro_PresentationNameLabel {
            get {
                return ResourceManager.GetString("RunMacro_PresentationNameLabel", resourceCulture);
            }
        }
        
        public static string RunMacro_Title {
            get {
                return ResourceManager.GetString("RunMacro_Title", resourceCulture);
            }
        }
        
        public static string SavePresentationAsPdf {
            get {
                return ResourceManager.GetString("SavePresentationAsPdf", resourceCulture);
            }
        }
        
        public static string SavePresentationAsPdf_Description {
            get {
                return ResourceManager.GetString("SavePresentationAsPdf_Description", resourceCulture);
            }
        }
        
        public static string SavePresentationAsPdf_FilePathDialogTitle {
            get {
                return ResourceManager.GetString("SavePresentationAsPdf_FilePathDialogTitle", resourceCulture);
            }
        }
        
        public static string SavePresentationAsPdf_PathHintNoQuotes {
            get {
                return ResourceManager.GetString("SavePresentationAsPdf_PathHintNoQuotes", resourceCulture);
            }
        }
        
        public static string SavePresentationAsPdf_PdfFileTooltip {
            get {
                return ResourceManager.GetString("SavePresentationAsPdf_PdfFileTooltip", resourceCulture);
            }
        }
        
        public static string SavePresentationAsPdf_PresentationDescription {
            get {
                return ResourceManager.GetString("SavePresentationAsPdf_PresentationDescription", resourceCulture);
            }
        }
        
        public static string SavePresentationAsPdf_PresentationFile {
            get {
                return ResourceManager.GetString("SavePresentationAsPdf_PresentationFile", resourceCulture);
            }
        }
        
        public static string SavePresentationAsPdf_PresentationFileDescription {
            get {
                return ResourceManager.GetString("SavePresentationAsPdf_PresentationFileDescription", resourceCulture);
            }
        }
        
        public static string SavePresentationAsPdf_PresentationFileHint {
            get {
                return ResourceManager.GetString("SavePresentationAsPdf_PresentationFileHint", resourceCulture);
            }
        }
        
        public static string SavePresentationAsPdf_ReplaceExistingDescription {
            get {
                return ResourceManager.GetString("SavePresentationAsPdf_ReplaceExistingDescription", resourceCulture);
            }
        }
        
        public static string SavePresentationAsPdf_ReplaceExistingDisplayName {
            get {
                return ResourceManager.GetString("SavePresentationAsPdf_ReplaceExistingDisplayName", resourceCulture);
            }
        }
        
        public static string SavePresentationAsPdf_SaveAs {
            get {
                return ResourceManager.GetString("SavePresentationAsPdf_SaveAs", resourceCulture);
            }
        }
        
        public static string SavePresentationFileAs_Description {
            get {
                return ResourceManager.GetString("SavePresentationFileAs_Description", resourceCulture);
            }
        }
        
        public static string SavePresentationFileAs_FilePath {
            get {
                return ResourceManager.GetString("SavePresentationFileAs_FilePath", resourceCulture);
            }
        }
        
        public static string SavePresentationFileAs_FilePathDescription {
            get {
                return ResourceManager.GetString("SavePresentationFileAs_FilePathDescription", resourceCulture);
            }
        }
        
        public static string SavePresentationFileAs_PresentationFile {
            get {
                return ResourceManager.GetString("SavePresentationFileAs_PresentationFile", resourceCulture);
            }
        }
        
        public static string SavePresentationFileAs_PresentationFileDescription {
            get {
                return ResourceManager.GetString("SavePresentationFileAs_PresentationFileDescription", resourceCulture);
            }
        }
        
        public static string SavePresentationFileAs_ReplaceExisting {
            get {
                return ResourceManager.GetString("SavePresentationFileAs_ReplaceExisting", resourceCulture);
            }
        }
        
        public static string SavePresentationFileAs_ReplaceExistingDescription {
            get {
                return ResourceManager.GetString("SavePresentationFileAs_ReplaceExistingDescription", resourceCulture);
            }
        }
        
        public static string SavePresentationFileAs_SaveAsType {
            get {
                return ResourceManager.GetString("SavePresentationFileAs_SaveAsType", resourceCulture);
            }
        }
        
        public static string SavePresentationFileAs_SaveAsTypeDescription {
            get {
                return ResourceManager.GetString("SavePresentationFileAs_SaveAsTypeDescription", resourceCulture);
            }
        }
        
        public static string SavePresentationFileAsTitle {
            get {
                return ResourceManager.GetString("SavePresentationFileAsTitle", resourceCulture);
            }
        }
        
        public static string SlideMasterRequired {
            get {
                return ResourceManager.GetString("SlideMasterRequired", resourceCulture);
            }
        }
        
        public static string VideoFilter {
            get {
                return ResourceManager.GetString("VideoFilter", resourceCulture);
            }
        }
    }
}
