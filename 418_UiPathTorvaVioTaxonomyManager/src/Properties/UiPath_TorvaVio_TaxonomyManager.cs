namespace UiPath.TorvaVio.TaxonomyManager.Properties {
    using System;
    
    
    /// <summary>
    /// Strongly typed accessor for the tool's localized strings; every property looks its key up at
    /// call time, so a renamed key in the resource file shows up as a null string rather than a
    /// build error.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class UiPath_TorvaVio_TaxonomyManager {
        
        /// <summary>
        /// Created lazily on first access to ResourceManager and reused for every later lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Stays null until Culture is set, in which case lookups use the current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor is internal so no outside code creates instances; all members are
        /// static.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UiPath_TorvaVio_TaxonomyManager() {
        }
        
        /// <summary>
        /// Hidden from editor completion at normal settings; the string properties below are the
        /// intended entry points.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // There is no lock here, so two threads may each build a manager on first use; the
                // last assignment wins, and either instance resolves the same resources.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource's namespace-qualified name
                    // exactly, or every GetString call fails with a missing manifest resource
                    // exception.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.TorvaVio.TaxonomyManager.Properties.UiPath.TorvaVio.TaxonomyManager", typeof(UiPath_TorvaVio_TaxonomyManager).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Overrides the culture for every lookup in this class at once, not per thread; setting it
        /// back to null returns to the thread's UI culture.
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
        
        /// <summary>
        ///   Looks up a localized string similar to Category name is too long, 100 characters max..
        /// </summary>
        public static string CategoryValidator_CategoryNameTooLong {
            get {
                // The text stating the 100 character limit must be kept in step with whatever
                // limit the category validator actually enforces.
                return ResourceManager.GetString("CategoryValidator_CategoryNameTooLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Empty category name..
        /// </summary>
        public static string CategoryValidator_EmptyCategoryName {
            get {
                return ResourceManager.GetString("CategoryValidator_EmptyCategoryName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Category name already exists in any group..
        /// </summary>
        public static string CategoryValidator_NonUniqueCategoryName {
            get {
                // The wording says the name must be unique across all groups, not only within the
                // category's own group.
                return ResourceManager.GetString("CategoryValidator_NonUniqueCategoryName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string DocTypeEditor_CancelDocumentTypeButton {
            get {
                return ResourceManager.GetString("DocTypeEditor_CancelDocumentTypeButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Category:.
        /// </summary>
        public static string DocTypeEditor_CategoryLabel {
            get {
                return ResourceManager.GetString("DocTypeEditor_CategoryLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document type with the same name already exists.
        /// </summary>
        public static string DocTypeEditor_DocTypeNameAlreadyUsedErrorMessage {
            get {
                return ResourceManager.GetString("DocTypeEditor_DocTypeNameAlreadyUsedErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is already a document type using this code.
        /// </summary>
        public static string DocTypeEditor_DocumentTypeCodeInUseErrorMessage {
            get {
                return ResourceManager.GetString("DocTypeEditor_DocumentTypeCodeInUseErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Code:.
        /// </summary>
        public static string DocTypeEditor_DocumentTypeCodeLabel {
            get {
                return ResourceManager.GetString("DocTypeEditor_DocumentTypeCodeLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ID.
        /// </summary>
        public static string DocTypeEditor_DocumentTypeID {
            get {
                return ResourceManager.GetString("DocTypeEditor_DocumentTypeID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to [Empty].
        /// </summary>
        public static string DocTypeEditor_EmptyCategoryOption {
            // Shown as the placeholder choice in the category selector.
            get {
                return ResourceManager.GetString("DocTypeEditor_EmptyCategoryOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to [Empty].
        /// </summary>
        public static string DocTypeEditor_EmptyGroupOption {
            // Shown as the placeholder choice in the group selector.
            get {
                return ResourceManager.GetString("DocTypeEditor_EmptyGroupOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fields.
        /// </summary>
        public static string DocTypeEditor_FieldsLabel {
            get {
                return ResourceManager.GetString("DocTypeEditor_FieldsLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group:.
        /// </summary>
        public static string DocTypeEditor_GroupLabel {
            get {
                return ResourceManager.GetString("DocTypeEditor_GroupLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type Name:.
        /// </summary>
        public static string DocTypeEditor_NameLabel {
            get {
                return ResourceManager.GetString("DocTypeEditor_NameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add new field.
        /// </summary>
        public static string DocTypeEditor_NewFieldButton {
            get {
                return ResourceManager.GetString("DocTypeEditor_NewFieldButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to [Optional].
        /// </summary>
        public static string DocTypeEditor_OptionalCodePlaceholder {
            get {
                return ResourceManager.GetString("DocTypeEditor_OptionalCodePlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove this field.
        /// </summary>
        public static string DocTypeEditor_RemoveThisFieldButton {
            get {
                return ResourceManager.GetString("DocTypeEditor_RemoveThisFieldButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string DocTypeEditor_SaveDocumentTypeButton {
            get {
                return ResourceManager.GetString("DocTypeEditor_SaveDocumentTypeButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document Types.
        /// </summary>
        public static string DocTypeEditor_Title {
            get {
                return ResourceManager.GetString("DocTypeEditor_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to e.g.: Invoice.
        /// </summary>
        public static string DocTypeEditor_TypeNamePlaceholder {
            get {
                return ResourceManager.GetString("DocTypeEditor_TypeNamePlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sorry, the current taxonomy has at least one column with a type &quot;Table&quot; which is currently not supported..
        /// </summary>
        public static string Error_CannotLoadTaxonomyWithColumnsOfTypeTable {
            get {
                // Shown when a loaded taxonomy holds a column of type Table, which the tool
                // refuses to load.
                return ResourceManager.GetString("Error_CannotLoadTaxonomyWithColumnsOfTypeTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unexpected Error.
        /// </summary>
        public static string Error_StartingTaxonomyManager_Caption {
            get {
                return ResourceManager.GetString("Error_StartingTaxonomyManager_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was an unexpected error with the Taxonomy Manager: 
        ///{0}.
        /// </summary>
        public static string Error_StartingTaxonomyManager_Message {
            get {
                // A format string with one placeholder, {0}, for the error details; callers must
                // pass an argument through string.Format.
                return ResourceManager.GetString("Error_StartingTaxonomyManager_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Atleast one column is required..
        /// </summary>
        public static string FieldEditor_AddColumn_AtLeastOneColumnRequired {
            // The key says AtLeast while the displayed text reads Atleast; look it up by the key
            // as written.
            get {
                return ResourceManager.GetString("FieldEditor_AddColumn_AtLeastOneColumnRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Column.
        /// </summary>
        public static string FieldEditor_AddColumnTitle {
            get {
                return ResourceManager.GetString("FieldEditor_AddColumnTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string FieldEditor_CancelFieldButton {
            get {
                return ResourceManager.GetString("FieldEditor_CancelFieldButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string FieldEditor_CancelSubFieldButton {
            get {
                return ResourceManager.GetString("FieldEditor_CancelSubFieldButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Columns.
        /// </summary>
        public static string FieldEditor_ColumnsTitle {
            get {
                return ResourceManager.GetString("FieldEditor_ColumnsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit Field.
        /// </summary>
        public static string FieldEditor_EditFieldTitle {
            get {
                return ResourceManager.GetString("FieldEditor_EditFieldTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        public static string FieldEditor_RemoveSubfieldLink {
            get {
                return ResourceManager.GetString("FieldEditor_RemoveSubfieldLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string FieldEditor_SaveFieldButton {
            get {
                return ResourceManager.GetString("FieldEditor_SaveFieldButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string FieldEditor_SaveSubFieldButton {
            get {
                return ResourceManager.GetString("FieldEditor_SaveSubFieldButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Value.
        /// </summary>
        public static string FieldForm_AddValueButton {
            get {
                return ResourceManager.GetString("FieldForm_AddValueButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Changing Field Type between String and Value might delete previously saved data. Do you want to continue?.
        /// </summary>
        public static string FieldForm_ConfirmFieldTypeChange {
            get {
                // Warns that switching the field type between String and Value may drop stored
                // data, so confirm before changing it.
                return ResourceManager.GetString("FieldForm_ConfirmFieldTypeChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Detailed format.
        /// </summary>
        public static string FieldForm_DateFieldDetailedFormatLabel {
            get {
                return ResourceManager.GetString("FieldForm_DateFieldDetailedFormatLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Format:.
        /// </summary>
        public static string FieldForm_DateFieldFormatLabel {
            get {
                return ResourceManager.GetString("FieldForm_DateFieldFormatLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ID.
        /// </summary>
        public static string FieldForm_FieldID {
            get {
                return ResourceManager.GetString("FieldForm_FieldID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Field has multiple Values.
        /// </summary>
        public static string FieldForm_FieldIsMultiValueCheckboxLabel {
            get {
                return ResourceManager.GetString("FieldForm_FieldIsMultiValueCheckboxLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Field Name:.
        /// </summary>
        public static string FieldForm_FieldNameLabel {
            get {
                return ResourceManager.GetString("FieldForm_FieldNameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Field Name should be unique.
        /// </summary>
        public static string FieldForm_FieldNameNotUniqueErrorMessage {
            get {
                return ResourceManager.GetString("FieldForm_FieldNameNotUniqueErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Field Name should not equal &apos;Document Type&apos;.
        /// </summary>
        public static string FieldForm_FieldNameShouldNotEqualDocumentTypeErrorMessage {
            get {
                // The message rejects a field named Document Type, presumably because that name
                // clashes with the built-in document type column.
                return ResourceManager.GetString("FieldForm_FieldNameShouldNotEqualDocumentTypeErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Field Requires Reference.
        /// </summary>
        public static string FieldForm_FieldRequiresReferenceCheckboxLabel {
            get {
                return ResourceManager.GetString("FieldForm_FieldRequiresReferenceCheckboxLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to [Select].
        /// </summary>
        public static string FieldForm_FieldTypeEmptyOptionValue {
            get {
                return ResourceManager.GetString("FieldForm_FieldTypeEmptyOptionValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Field Type:.
        /// </summary>
        public static string FieldForm_FieldTypeLabel {
            get {
                return ResourceManager.GetString("FieldForm_FieldTypeLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove this value.
        /// </summary>
        public static string FieldForm_RemoveSetFieldButton {
            get {
                return ResourceManager.GetString("FieldForm_RemoveSetFieldButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value Index.
        /// </summary>
        public static string FieldForm_SetValueIndexLabel {
            get {
                return ResourceManager.GetString("FieldForm_SetValueIndexLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set field value should be unique.
        /// </summary>
        public static string FieldForm_SetValueNotUniqueErrorMessage {
            get {
                return ResourceManager.GetString("FieldForm_SetValueNotUniqueErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string Generic_Confirmation_No {
            get {
                return ResourceManager.GetString("Generic_Confirmation_No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string Generic_Confirmation_Yes {
            get {
                return ResourceManager.GetString("Generic_Confirmation_Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Empty group name.
        /// </summary>
        public static string GroupValidator_EmptyGroupName {
            get {
                return ResourceManager.GetString("GroupValidator_EmptyGroupName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group name is too long, 100 characters max..
        /// </summary>
        public static string GroupValidator_GroupNameTooLong {
            get {
                return ResourceManager.GetString("GroupValidator_GroupNameTooLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group name already exists..
        /// </summary>
        public static string GroupValidator_NonUniqueGroupName {
            get {
                return ResourceManager.GetString("GroupValidator_NonUniqueGroupName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The provided Document Processing URL is incorrect.
        /// </summary>
        public static string InvalidURLMessage {
            get {
                return ResourceManager.GetString("InvalidURLMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning: If this category is removed, the assigned Document Types will be moved to the &quot;None&quot; Category..
        /// </summary>
        public static string MainCtrl_ConfirmCategoryRemoval {
            get {
                // States that removing a category moves its document types to the None category
                // rather than deleting them.
                return ResourceManager.GetString("MainCtrl_ConfirmCategoryRemoval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you really want to delete this document type?.
        /// </summary>
        public static string MainCtrl_ConfirmDeleteDocumentType {
            get {
                return ResourceManager.GetString("MainCtrl_ConfirmDeleteDocumentType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning: If this group is removed, the assigned categories (and document types) will be moved to the &quot;None&quot; group..
        /// </summary>
        public static string MainCtrl_ConfirmGroupRemoval {
            get {
                // States that removing a group moves its categories and their document types to
                // the None group.
                return ResourceManager.GetString("MainCtrl_ConfirmGroupRemoval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to close and lose all your unsaved changes?.
        /// </summary>
        public static string MainCtrl_ConfirmLosingChanges {
            get {
                return ResourceManager.GetString("MainCtrl_ConfirmLosingChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occured while fetching the Taxonomy: 
        ///{0}.
        /// </summary>
        public static string MainCtrl_ErrorFetchingTaxonomy {
            get {
                // A format string; {0} takes the error text.
                return ResourceManager.GetString("MainCtrl_ErrorFetchingTaxonomy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to conitnue? The child field will be deleted..
        /// </summary>
        public static string SubFieldEditor_ConfirmDelete {
            get {
                return ResourceManager.GetString("SubFieldEditor_ConfirmDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to close and lose all your unsaved changes?.
        /// </summary>
        public static string SubFieldEditor_DiscardUnsavedChanges {
            get {
                return ResourceManager.GetString("SubFieldEditor_DiscardUnsavedChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Category.
        /// </summary>
        public static string TaxonomyManager_AddCategoryButton {
            get {
                return ResourceManager.GetString("TaxonomyManager_AddCategoryButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Group.
        /// </summary>
        public static string TaxonomyManager_AddGroupButton {
            get {
                return ResourceManager.GetString("TaxonomyManager_AddGroupButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add New Document Type.
        /// </summary>
        public static string TaxonomyManager_AddNewDocumentType {
            get {
                return ResourceManager.GetString("TaxonomyManager_AddNewDocumentType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string TaxonomyManager_CancelSaveCategoryButton {
            get {
                return ResourceManager.GetString("TaxonomyManager_CancelSaveCategoryButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string TaxonomyManager_CancelSaveGroupButton {
            get {
                return ResourceManager.GetString("TaxonomyManager_CancelSaveGroupButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to [EMPTY].
        /// </summary>
        public static string TaxonomyManager_CategoryEmptyOption {
            get {
                return ResourceManager.GetString("TaxonomyManager_CategoryEmptyOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click on a Document Type to view its fields, or Modify it..
        /// </summary>
        public static string TaxonomyManager_ClickOnADocumentTypeHint {
            get {
                return ResourceManager.GetString("TaxonomyManager_ClickOnADocumentTypeHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        public static string TaxonomyManager_CloseButton {
            get {
                return ResourceManager.GetString("TaxonomyManager_CloseButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document Types.
        /// </summary>
        public static string TaxonomyManager_DocumentTypesTitle {
            get {
                return ResourceManager.GetString("TaxonomyManager_DocumentTypesTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit.
        /// </summary>
        public static string TaxonomyManager_EditCategoryButton {
            get {
                return ResourceManager.GetString("TaxonomyManager_EditCategoryButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit.
        /// </summary>
        public static string TaxonomyManager_EditGroupButton {
            get {
                return ResourceManager.GetString("TaxonomyManager_EditGroupButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to [EMPTY].
        /// </summary>
        public static string TaxonomyManager_GroupEmptyOption {
            get {
                return ResourceManager.GetString("TaxonomyManager_GroupEmptyOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Category name..
        /// </summary>
        public static string TaxonomyManager_NewCategoryNamePlaceholder {
            get {
                return ResourceManager.GetString("TaxonomyManager_NewCategoryNamePlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group name..
        /// </summary>
        public static string TaxonomyManager_NewGroupNamePlaceholder {
            get {
                return ResourceManager.GetString("TaxonomyManager_NewGroupNamePlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Document Type found..
        /// </summary>
        public static string TaxonomyManager_NoDocumentTypeFoundMessage {
            get {
                return ResourceManager.GetString("TaxonomyManager_NoDocumentTypeFoundMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation failed..
        /// </summary>
        public static string TaxonomyManager_OperationFailedMessage {
            get {
                return ResourceManager.GetString("TaxonomyManager_OperationFailedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation succeeded..
        /// </summary>
        public static string TaxonomyManager_OperationSuccessfulMessage {
            get {
                return ResourceManager.GetString("TaxonomyManager_OperationSuccessfulMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        public static string TaxonomyManager_RemoveCategoryButton {
            get {
                return ResourceManager.GetString("TaxonomyManager_RemoveCategoryButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        public static string TaxonomyManager_RemoveDocumentTypeButton {
            get {
                return ResourceManager.GetString("TaxonomyManager_RemoveDocumentTypeButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        public static string TaxonomyManager_RemoveGroupButton {
            get {
                return ResourceManager.GetString("TaxonomyManager_RemoveGroupButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string TaxonomyManager_SaveCategoryButton {
            get {
                return ResourceManager.GetString("TaxonomyManager_SaveCategoryButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string TaxonomyManager_SaveGroupButton {
            get {
                return ResourceManager.GetString("TaxonomyManager_SaveGroupButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search by Name e.g.: Invoice.
        /// </summary>
        public static string TaxonomyManager_SearchByNamePlaceholder {
            get {
                return ResourceManager.GetString("TaxonomyManager_SearchByNamePlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Storage Location:  
        ///{0}.
        /// </summary>
        public static string TaxonomyManager_TaxonomyPathLocationMessage {
            get {
                // A format string; {0} takes the storage path, which the text places on the
                // following line.
                return ResourceManager.GetString("TaxonomyManager_TaxonomyPathLocationMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to continue? The Sub-Fields will be deleted..
        /// </summary>
        public static string TypeEditor_ConfirmDeleteField {
            get {
                return ResourceManager.GetString("TypeEditor_ConfirmDeleteField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to close and lose all your unsaved changes?.
        /// </summary>
        public static string TypeEditor_ConfirmUnsavedChanges {
            get {
                return ResourceManager.GetString("TypeEditor_ConfirmUnsavedChanges", resourceCulture);
            }
        }
    }
}
