/*
 * Registers design-time metadata for the Word activities, such as designers, toolbox categories,
 * display names, descriptions, colors, visibility and property editors, by filling one attribute
 * table and publishing it to the workflow designer's metadata store. Register drives the work by
 * calling the private helpers in a fixed order on a shared AttributeTableBuilder and creates the
 * table only at the end. Initialize keeps the Studio design API in a field, and Register reads
 * that field when it decides which activities to hide from the toolbox. If Initialize has not
 * stored an API before Register runs, the field is null and the fallback hiding path is taken. The
 * overridden Get* methods supply the assemblies and type lists that the base class works with.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using UiPath.Api;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Design.Utils;
using UiPath.Studio.Activities.Api;
using UiPath.Word.Activities;
using UiPath.Word.Activities.Design.ApiRegistration;
using UiPath.Word.Activities.Design.Business;
using UiPath.Word.Activities.Design.Services;
using UiPath.Word.Activities.Design.Services.Helpers;
using Resources = UiPath.Word.Activities.Design.Properties.UiPath_Word_Activities_Design;

namespace UiPath.Word.Activities.Design
{
    /// <summary>
    /// Serves both as the designer's metadata registration entry point and, through
    /// DesignerMetadataBase, as the supplier of the assembly and type lists the base helpers use.
    /// </summary>
    public class DesignerMetadata : DesignerMetadataBase, IRegisterMetadata
    {
        /// <summary>
        /// Every attribute is collected on one builder and published with a single
        /// AddAttributeTable call, so a helper that fails partway means none of these attributes
        /// reach the designer.
        /// </summary>
        public void Register()
        {
            // Each helper below adds to this same builder, so the order of the calls matters only
            // where a helper reads state that another call sets.
            var builder = new AttributeTableBuilder();

            // Designers
            builder.AddCustomAttributes(typeof(DocumentAppendText), new DesignerAttribute(typeof(DocWriteTextDesigner)));
            builder.AddCustomAttributes(typeof(DocumentReadText), new DesignerAttribute(typeof(DocReadTextDesigner)));
            builder.AddCustomAttributes(typeof(DocumentReplaceText), new DesignerAttribute(typeof(DocReplaceTextDesigner)));
            // Two designers are registered for the scope, and Profile decides between them; the
            // other activities each get a single designer.
            builder.AddDesignerForProfile<WordApplicationScope>(Profile,typeof(WordApplicationCardDesigner), typeof(WordAppScopeDesigner));
            builder.AddCustomAttributes(typeof(WordExportToPdf), new DesignerAttribute(typeof(ExportToPdfDesigner)));
            builder.AddCustomAttributes(typeof(WordAppendText), new DesignerAttribute(typeof(WordWriteTextDesigner)));
            builder.AddCustomAttributes(typeof(WordPasteFromClipboard), new DesignerAttribute(typeof(WordPasteFromClipboardDesigner)));
            builder.AddCustomAttributes(typeof(WordReadText), new DesignerAttribute(typeof(WordReadTextDesigner)));
            builder.AddCustomAttributes(typeof(WordReplaceText), new DesignerAttribute(typeof(WordReplaceTextDesigner)));
            builder.AddCustomAttributes(typeof(WordSetBookmarkContent), new DesignerAttribute(typeof(SetBookmarkTextDesigner)));
            builder.AddCustomAttributes(typeof(WordAddImage), new DesignerAttribute(typeof(WordAddImageDesigner)));
            builder.AddCustomAttributes(typeof(WordInsertDataTable), new DesignerAttribute(typeof(WordInsertDataTableDesigner)));
            builder.AddCustomAttributes(typeof(WordInsertHyperlink), new DesignerAttribute(typeof(WordInsertHyperlinkDesigner)));
            builder.AddCustomAttributes(typeof(WordReplacePicture), new DesignerAttribute(typeof(WordReplacePictureDesigner)));
            builder.AddCustomAttributes(typeof(WordSaveAs), new DesignerAttribute(typeof(WordSaveAsDesigner)));
            // The sensitivity label activities use the generic helpers here and in
            // AddActivitiesDisplayNames, but SetCategories is the only other helper that names
            // them.
            builder.AddDesigner<WordAddSensitivityLabel, WordAddSensitivityLabelDesigner>();
            builder.AddDesigner<WordGetSensitivityLabel, WordGetSensitivityLabelDesigner>();

            SetCategories(builder);
            AddActivitiesDisplayNames(builder);
            AddDescription(builder);
            // Sets one shared DisplayNameAttribute instance on the property named "DisplayName" of
            // every exported activity type, so that the property shows a localized label in the
            // grid.
            AddDisplayNameToActivities(builder, typeof(WordApplicationScope).Assembly, "DisplayName", new DisplayNameAttribute(Resources.DisplayName));
            AddBusinessAttributes(builder);
            // This step reads _wfDesignApi, so its result depends on whether Initialize ran before
            // Register.
            AddBrowsableFalseAttribute(builder);
            AddPropertyEditors(builder);

            // Publishing the table is the last step, so every attribute added by the helpers above
            // is included in it.
            MetadataStore.AddAttributeTable(builder.CreateTable());
        }

        /// <summary>
        /// Takes an untyped object and uses it only if it implements IWorkflowDesignApi; anything
        /// else leaves this instance unchanged.
        /// </summary>
        public void Initialize(object api)
        {
            var wfDesignApi = api as IWorkflowDesignApi;
            
            // A null or unsupported api returns before the field is set and before the helper
            // initializations, so _wfDesignApi stays null and AddBrowsableFalseAttribute takes its
            // fallback branch.
            if (wfDesignApi == null)
                return;

            // Kept for Register, which later reads it to ask Studio about feature flags.
            _wfDesignApi = wfDesignApi;
            // Registers the Studio APIs before the two helper initializations and before any later
            // call to StudioApiRegistry.GetApi in AddBrowsableFalseAttribute.
            StudioApiRegistry.RegisterAllApis(wfDesignApi);
            
            ProjectLanguageUtil.Initialize(wfDesignApi);
            SmartPathsHelper.Initialize(wfDesignApi);
        }

        /// <summary>
        /// Gives each activity two folder paths through AddCategoryForProfile, and Profile decides
        /// how they are used.
        /// </summary>
        private void SetCategories(AttributeTableBuilder builder)
        {
            // Two segments joined with a dot: with resource values Word and File this gives
            // "Word.File".
            var legacyFolder = Resources.CategoryWord + "." + Resources.CategoryFile;
            // Three segments with App Integration first: with the same sample values this gives
            // "App Integration.Word.File" (or whatever the resources contain).
            var newFolder = $"{Resources.CategoryAppIntegration}.{Resources.CategoryWord}.{Resources.CategoryFile}";
            // The three Document* activities get the two-segment path as the first argument and
            // the three-segment path as the second.
            builder.AddCategoryForProfile<DocumentAppendText>(Profile, legacyFolder, newFolder);
            builder.AddCategoryForProfile<DocumentReadText>(Profile, legacyFolder, newFolder);
            builder.AddCategoryForProfile<DocumentReplaceText>(Profile, legacyFolder, newFolder);

            // New ones
            var legacyFolder2 = Resources.CategoryAppIntegration + "." + Resources.CategoryWord;
            // The single Word segment comes first for the activities below, and the two-segment
            // App Integration path comes second, the reverse of the depth order used for the
            // Document* activities above.
            var key = Resources.CategoryWord;
            
            builder.AddCategoryForProfile<WordApplicationScope>(Profile, key, legacyFolder2);
            builder.AddCategoryForProfile<WordExportToPdf>(Profile, key, legacyFolder2);
            builder.AddCategoryForProfile<WordAppendText>(Profile, key, legacyFolder2);
            builder.AddCategoryForProfile<WordPasteFromClipboard>(Profile, key, legacyFolder2);
            builder.AddCategoryForProfile<WordReadText>(Profile, key, legacyFolder2);
            builder.AddCategoryForProfile<WordReplaceText>(Profile, key, legacyFolder2);
            builder.AddCategoryForProfile<WordInsertDataTable>(Profile, key, legacyFolder2);
            builder.AddCategoryForProfile<WordInsertHyperlink>(Profile, key, legacyFolder2);
            builder.AddCategoryForProfile<WordAddImage>(Profile, key, legacyFolder2);
            builder.AddCategoryForProfile<WordReplacePicture>(Profile, key, legacyFolder2);
            builder.AddCategoryForProfile<WordSetBookmarkContent>(Profile, key, legacyFolder2);
            builder.AddCategoryForProfile<WordSaveAs>(Profile, key, legacyFolder2);
            builder.AddCategoryForProfile<WordAddSensitivityLabel>(Profile, key, legacyFolder2);
            builder.AddCategoryForProfile<WordGetSensitivityLabel>(Profile, key, legacyFolder2);
        }

        /// <summary>
        /// The scope's display name depends on Profile, with a card title and a plain name; every
        /// other activity gets one fixed localized name.
        /// </summary>
        private void AddActivitiesDisplayNames(AttributeTableBuilder builder)
        {
            // Passes the card title first and the classic scope name second, following the same
            // pattern as the AddDesignerForProfile call in Register.
            builder.AddDisplayNameForProfile<WordApplicationScope>(Profile, Resources.WordCard_Title, Resources.ApplicationScopeDisplayName);
            builder.AddCustomAttributes(typeof(DocumentAppendText), new DisplayNameAttribute(Resources.AppendTextDisplayName));
            builder.AddCustomAttributes(typeof(DocumentReadText), new DisplayNameAttribute(Resources.ReadTextDisplayName));
            builder.AddCustomAttributes(typeof(DocumentReplaceText), new DisplayNameAttribute(Resources.ReplaceTextDisplayName));
            builder.AddCustomAttributes(typeof(DocumentReplaceText), new DisplayNameAttribute(Resources.ReplaceTextDisplayName));
            builder.AddCustomAttributes(typeof(WordPasteFromClipboard), new DisplayNameAttribute(Resources.WordPasteFromClipboard_DisplayName));
            // WordAppendText, WordReadText and WordReplaceText reuse the same display-name
            // resources as their Document* counterparts, so both kinds show the same label in the
            // toolbox.
            builder.AddCustomAttributes(typeof(WordAppendText), new DisplayNameAttribute(Resources.AppendTextDisplayName));
            builder.AddCustomAttributes(typeof(WordExportToPdf), new DisplayNameAttribute(Resources.ExportToPdfDisplayName));
            builder.AddCustomAttributes(typeof(WordReadText), new DisplayNameAttribute(Resources.ReadTextDisplayName));
            builder.AddCustomAttributes(typeof(WordReplaceText), new DisplayNameAttribute(Resources.ReplaceTextDisplayName));
            builder.AddCustomAttributes(typeof(WordSetBookmarkContent), new DisplayNameAttribute(Resources.SetBookmarkContentDisplayName));
            builder.AddCustomAttributes(typeof(WordInsertDataTable), new DisplayNameAttribute(Resources.WordInsertDataTableDisplayName));
            builder.AddCustomAttributes(typeof(WordInsertHyperlink), new DisplayNameAttribute(Resources.WordInsertHyperlink_DisplayName));
            builder.AddCustomAttributes(typeof(WordAddImage), new DisplayNameAttribute(Resources.AddPictureDisplayName));
            builder.AddCustomAttributes(typeof(WordReplacePicture), new DisplayNameAttribute(Resources.ReplacePictureDisplayName));
            builder.AddCustomAttributes(typeof(WordSaveAs), new DisplayNameAttribute(Resources.WordSaveAsDisplayName));
            builder.AddDisplayName<WordAddSensitivityLabel>(Resources.Activity_AddSensitivityLabel_DisplayName);
            builder.AddDisplayName<WordGetSensitivityLabel>(Resources.Activity_GetSensitivityLabel_DisplayName);
        }

        /// <summary>
        /// Adds type-level descriptions first and then per-property descriptions, where the
        /// property name is given with nameof so that renaming a property breaks the build instead
        /// of silently dropping its tooltip.
        /// </summary>
        private void AddDescription(AttributeTableBuilder builder)
        {
            builder.AddCustomAttributes(typeof(WordApplicationScope), new DescriptionAttribute(Resources.ApplicationScopeDescription));
            builder.AddCustomAttributes(typeof(WordExportToPdf), new DescriptionAttribute(Resources.ExportToPdfDescription));
            builder.AddCustomAttributes(typeof(WordAddImage), new DescriptionAttribute(Resources.WordAddImageDescription));
            builder.AddCustomAttributes(typeof(WordPasteFromClipboard), new DescriptionAttribute(Resources.WordPasteFromClipboard_Description));
            builder.AddCustomAttributes(typeof(WordAppendText), new DescriptionAttribute(Resources.WordAppendTextDescription));
            builder.AddCustomAttributes(typeof(WordReadText), new DescriptionAttribute(Resources.WordReadTextDescription));
            builder.AddCustomAttributes(typeof(WordReplaceText), new DescriptionAttribute(Resources.WordReplaceTextDescription));
            builder.AddCustomAttributes(typeof(WordReplacePicture), new DescriptionAttribute(Resources.WordReplacePictureDescription));
            builder.AddCustomAttributes(typeof(WordSetBookmarkContent), new DescriptionAttribute(Resources.SetBookmarkContentDescription));
            builder.AddCustomAttributes(typeof(WordInsertDataTable), new DescriptionAttribute(Resources.WordInsertDataTableDescription));
            builder.AddCustomAttributes(typeof(WordInsertHyperlink), new DescriptionAttribute(Resources.WordInsertHyperlink_Description));
            builder.AddCustomAttributes(typeof(DocumentAppendText), new DescriptionAttribute(Resources.DocumentAppendTextDescription));
            builder.AddCustomAttributes(typeof(DocumentReadText), new DescriptionAttribute(Resources.DocumentReadTextDescription));
            builder.AddCustomAttributes(typeof(DocumentReplaceText), new DescriptionAttribute(Resources.DocumentReplaceTextDescription));
            builder.AddCustomAttributes(typeof(WordSaveAs), new DescriptionAttribute(Resources.WordSaveAsDescription));

            // Document Activities
            builder.AddCustomAttributes(typeof(DocumentActivity), nameof(DocumentActivity.FilePath), new DescriptionAttribute(Resources.FilePathDescription));
            builder.AddCustomAttributes(typeof(DocumentAppendText), nameof(DocumentAppendText.Text), new DescriptionAttribute(Resources.TextAppendDescription));
            builder.AddCustomAttributes(typeof(DocumentReadText), nameof(DocumentReadText.Text), new DescriptionAttribute(Resources.TextReadDescription));
            builder.AddCustomAttributes(typeof(DocumentReplaceText), nameof(DocumentReplaceText.Search), new DescriptionAttribute(Resources.ReplaceSearchDescription));
            builder.AddCustomAttributes(typeof(DocumentReplaceText), nameof(DocumentReplaceText.Replace), new DescriptionAttribute(Resources.ReplaceReplaceDescription));

            // General Activities
            builder.AddCustomAttributes(typeof(WordAddImage), nameof(WordAddImage.ImagePath), new DescriptionAttribute(Resources.WordAddImage_ImagePathDescription));

            // Scopes
            builder.AddCustomAttributes(
                typeof(WordApplicationScope), nameof(WordApplicationScope.FilePath), new DescriptionAttribute(Resources.FilePathDescription));
            builder.AddCustomAttributes(
                typeof(WordApplicationScope), nameof(WordApplicationScope.CreateNewFile), new DescriptionAttribute(Resources.UseWordFile_CreateNewFileTooltip));
            builder.AddCustomAttributes(
                typeof(WordApplicationScope), nameof(WordApplicationScope.AutoSave), new DescriptionAttribute(Resources.UseWordFile_AutoSaveTooltip));
            builder.AddCustomAttributes(
                typeof(WordApplicationScope), nameof(WordApplicationScope.ReadOnly), new DescriptionAttribute(Resources.Activity_WordApplicationScope_Property_ReadOnly_ToolTip));

            // Others
            builder.AddCustomAttributes(
                typeof(WordAppendText), nameof(WordAppendText.Text), new DescriptionAttribute(Resources.TextAppendDescription));
            builder.AddCustomAttributes(
                typeof(WordAppendText), nameof(WordAppendText.NewLine), new DescriptionAttribute(Resources.WordAppendText_NewLineDescription));
            builder.AddCustomAttributes(
                typeof(WordExportToPdf), nameof(WordExportToPdf.FilePath), new DescriptionAttribute(Resources.ExportToPdfFilePathDescription));
            builder.AddCustomAttributes(
                typeof(WordExportToPdf), nameof(WordExportToPdf.ReplaceExisting), new DescriptionAttribute(Resources.WordExportToPdf_ReplaceExistingTooltip));
            // WordReadText.Text uses its own save-to resource instead of the TextReadDescription
            // shared by DocumentReadText.
            builder.AddCustomAttributes(
                typeof(WordReadText), nameof(WordReadText.Text), new DescriptionAttribute(Resources.ReadText_SaveToDescription));
            builder.AddCustomAttributes(
                typeof(WordReplacePicture), nameof(WordReplacePicture.PicturePath), new DescriptionAttribute(Resources.WordReplacePicture_PicturePathDescription));
            builder.AddCustomAttributes(
                typeof(WordReplacePicture), nameof(WordReplacePicture.PictureAltText), new DescriptionAttribute(Resources.WordReplacePicture_PictureAltTextDescription));
            builder.AddCustomAttributes(
                typeof(WordReplaceText), nameof(WordReplaceText.Search), new DescriptionAttribute(Resources.WordReplaceSearchDescription));
            builder.AddCustomAttributes(
                typeof(WordReplaceText), nameof(WordReplaceText.Replace), new DescriptionAttribute(Resources.WordReplaceReplaceDescription));
            builder.AddCustomAttributes(
                typeof(WordReplaceText), nameof(WordReplaceText.ReplaceAll), new DescriptionAttribute(Resources.WordReplaceTextReplaceAllDescription));
            builder.AddCustomAttributes(
                typeof(WordSetBookmarkContent), nameof(WordSetBookmarkContent.BookmarkName), new DescriptionAttribute(Resources.SetBookmarkContentBookmarkName));
            builder.AddCustomAttributes(
                typeof(WordSetBookmarkContent), nameof(WordSetBookmarkContent.BookmarkText), new DescriptionAttribute(Resources.SetBookmarkContentBookmarkText));


            // WordInsertDataTable has separate descriptions for Bookmark, Text, OccurrenceIndex,
            // Occurrence and Position, so each input that chooses where the table goes carries its
            // own tooltip.
            builder.AddCustomAttributes(
                typeof(WordInsertDataTable), nameof(WordInsertDataTable.DataTable), new DescriptionAttribute(Resources.WordInsertDataTableDataTableDescription));
            builder.AddCustomAttributes(
                typeof(WordInsertDataTable), nameof(WordInsertDataTable.Bookmark), new DescriptionAttribute(Resources.WordInsertDataTableBookmarkDescription));
            builder.AddCustomAttributes(
                typeof(WordInsertDataTable), nameof(WordInsertDataTable.Text), new DescriptionAttribute(Resources.WordInsertDataTableTextDescription));
            builder.AddCustomAttributes(
                typeof(WordInsertDataTable), nameof(WordInsertDataTable.OccurrenceIndex), new DescriptionAttribute(Resources.WordInsertDataTableOccurrenceIndexDescription));
            builder.AddCustomAttributes(
                typeof(WordInsertDataTable), nameof(WordInsertDataTable.Occurrence), new DescriptionAttribute(Resources.WordInsertDataTableOccurrenceDescription));
            builder.AddCustomAttributes(
                typeof(WordInsertDataTable), nameof(WordInsertDataTable.Position), new DescriptionAttribute(Resources.WordInsertDataTablePositionDescription));

            // WordPasteFromClipboard and WordInsertHyperlink below each describe both a
            // relative-to setting and a Position, plus the text that is searched for.
            builder.AddCustomAttributes(
                typeof(WordPasteFromClipboard), nameof(WordPasteFromClipboard.PasteRelativeTo), new DescriptionAttribute(Resources.WordPasteFromClipboard_RelativeToDescription));
            builder.AddCustomAttributes(
                typeof(WordPasteFromClipboard), nameof(WordPasteFromClipboard.Position), new DescriptionAttribute(Resources.WordPasteFromClipboard_PositionDescription));
            builder.AddCustomAttributes(
                typeof(WordPasteFromClipboard), nameof(WordPasteFromClipboard.Text), new DescriptionAttribute(Resources.WordPasteFromClipboard_PasteRelativeToTextDescription));
            builder.AddCustomAttributes(
                typeof(WordPasteFromClipboard), nameof(WordPasteFromClipboard.PasteOption), new DescriptionAttribute(Resources.WordPasteFromClipboard_PasteOptionToolTip));
            builder.AddCustomAttributes(
                typeof(WordPasteFromClipboard), nameof(WordPasteFromClipboard.Found), new DescriptionAttribute(Resources.WordPasteFromClipboard_FoundDescription));

            builder.AddCustomAttributes(
                typeof(WordInsertHyperlink), nameof(WordInsertHyperlink.TextToDisplay), new DescriptionAttribute(Resources.WordInsertHyperlink_TextToDisplayDescription));
            builder.AddCustomAttributes(
                typeof(WordInsertHyperlink), nameof(WordInsertHyperlink.Address), new DescriptionAttribute(Resources.WordInsertHyperlink_AddressDescription));
            builder.AddCustomAttributes(
                typeof(WordInsertHyperlink), nameof(WordInsertHyperlink.TextToSearchFor), new DescriptionAttribute(Resources.WordInsertHyperlink_TextToSearchForDescription));
            builder.AddCustomAttributes(
                typeof(WordInsertHyperlink), nameof(WordInsertHyperlink.InsertRelativeTo), new DescriptionAttribute(Resources.WordInsertHyperlink_InsertRelativeToDescription));
            builder.AddCustomAttributes(
                typeof(WordInsertHyperlink), nameof(WordInsertHyperlink.Position), new DescriptionAttribute(Resources.WordInsertHyperlink_PositionWhereToInsertDescription));

            // WordSaveAs, like WordExportToPdf, describes a ReplaceExisting flag next to its
            // target FilePath.
            builder.AddCustomAttributes(
                typeof(WordSaveAs), nameof(WordSaveAs.SaveAsFileType), new DescriptionAttribute(Resources.WordSaveAs_FileTypeTooltip));
            builder.AddCustomAttributes(
                typeof(WordSaveAs), nameof(WordSaveAs.FilePath), new DescriptionAttribute(Resources.WordSaveAs_FilePathTooltip));
            builder.AddCustomAttributes(
                typeof(WordSaveAs), nameof(WordSaveAs.ReplaceExisting), new DescriptionAttribute(Resources.WordSaveAs_ReplaceExistingTooltip));

        }

        /// <summary>
        /// Finds activity types with a LINQ query and applies attr to the property named
        /// propertyName on each match; the caller supplies the assembly, the property name and the
        /// attribute.
        /// </summary>
        private void AddDisplayNameToActivities(AttributeTableBuilder builder, Assembly assembly, string propertyName, DisplayNameAttribute attr)
        {
            // IsAssignableFrom matches Activity itself and every subclass, including abstract
            // ones, unlike the filter in AddPropertyEditors, which keeps only concrete classes.
            var query = from a in assembly.GetExportedTypes() where typeof(Activity).IsAssignableFrom(a) select a;
            foreach (var a in query)
            {
                // The same attribute instance is attached to every type that matches.
                builder.AddCustomAttributes(a, propertyName, attr);
            }
        }

        /// <summary>
        /// Only the scope is marked as a card with a card info provider and a UI automation
        /// provider; the other Word activities get only the shared color, and the Document* and
        /// sensitivity label activities get no ActivityInfoAttribute here.
        /// </summary>
        private void AddBusinessAttributes(AttributeTableBuilder builder)
        {
            builder.AddCustomAttributes(typeof(WordApplicationScope),
                new ActivityInfoAttribute
                {
                    Color = "#446CBB",
                    CardInformationProvider = typeof(WordCardInfo),
                    IsCard = true
                });

            // Stores the provider as an assembly-qualified type name string under the
            // "UIAutomationProvider" key, so anything that reads this metadata can resolve the
            // type from that string.
            builder.AddCustomAttributes(typeof(WordApplicationScope), new MetadataInfoAttribute { Key = "UIAutomationProvider", Value = typeof(WordDesignTimeUiAutomationProvider).AssemblyQualifiedName });

            // Each Word activity repeats the same color literal as the scope, so changing the
            // color means editing every one of these entries.
            builder.AddCustomAttributes(typeof(WordReadText),
                new ActivityInfoAttribute
                {
                    Color = "#446CBB"
                });
            builder.AddCustomAttributes(typeof(WordAppendText),
                new ActivityInfoAttribute
                {
                    Color = "#446CBB"
                });
            builder.AddCustomAttributes(typeof(WordAddImage),
                new ActivityInfoAttribute
                {
                    Color = "#446CBB"
                });
            builder.AddCustomAttributes(typeof(WordPasteFromClipboard),
                new ActivityInfoAttribute
                {
                    Color = "#446CBB"
                });
            builder.AddCustomAttributes(typeof(WordReplaceText),
                new ActivityInfoAttribute
                {
                    Color = "#446CBB"
                });
            builder.AddCustomAttributes(typeof(WordReplacePicture),
                new ActivityInfoAttribute
                {
                    Color = "#446CBB"
                });
            builder.AddCustomAttributes(typeof(WordExportToPdf),
                new ActivityInfoAttribute
                {
                    Color = "#446CBB"
                });
            builder.AddCustomAttributes(typeof(WordSetBookmarkContent),
                new ActivityInfoAttribute
                {
                    Color = "#446CBB"
                });
            builder.AddCustomAttributes(typeof(WordInsertDataTable),
                new ActivityInfoAttribute
                {
                    Color = "#446CBB"
                });
            builder.AddCustomAttributes(typeof(WordInsertHyperlink),
                new ActivityInfoAttribute
                {
                    Color = "#446CBB"
                });
            builder.AddCustomAttributes(typeof(WordSaveAs),
                new ActivityInfoAttribute
                {
                    Color = "#446CBB"
                });
        }

        /// <summary>
        /// Hides activities from the toolbox by marking their types with BrowsableAttribute.No, in
        /// two independent passes: the first depends on a Studio feature flag, and the second on
        /// the portable-designers API.
        /// </summary>
        private void AddBrowsableFalseAttribute(AttributeTableBuilder builder)
        {
            // Casting a null _wfDesignApi gives null, the ?. turns the call into null, and "==
            // true" then treats that as false, so when Initialize stored nothing the else branch
            // runs.
            if (((IHasFeature)_wfDesignApi)?.HasFeature("ActivitiesToolboxItemFilterV1") == true)
            {
                // With the feature on, only legacy types are hidden, and GetLegacyTypes in this
                // class yields none, so this loop adds no attributes.
                foreach (var t in GetLegacyTypes())
                {
                    builder.AddCustomAttributes(t, BrowsableAttribute.No);
                }
            }
            else
            {
                // Without the flag, hiding is done by the base class's HideTypes.
                HideTypes(builder);
            }

            // This lookup runs after StudioApiRegistry.RegisterAllApis only when Initialize was
            // called with a valid API before Register.
            var designersForPortable =
                StudioApiRegistry.GetApi<DesignersForPortableApiRegistration>();
            
            // When this flag is true, everything the base class reports from GetAllTypes is hidden
            // except the three types from GetPortableActivityTypes, so only those three Document*
            // activities stay visible in the toolbox.
            if (designersForPortable.ShowDesignersForPortable)
            {
                // Except compares by Type equality and also removes duplicates, so each remaining
                // type gets one BrowsableAttribute.No from this loop.
                foreach (var t in GetAllTypes().Except(GetPortableActivityTypes()))
                {
                    builder.AddCustomAttributes(t, BrowsableAttribute.No);
                }
            }
        }

        /// <summary>
        /// Adds the default property editors to every concrete activity class exported by the
        /// activities assembly.
        /// </summary>
        public void AddPropertyEditors(AttributeTableBuilder builder)
        {
            var assemblyWithActivities = typeof(WordApplicationScope).Assembly;

            var activityType = typeof(Activity);
            // Abstract classes such as a shared base activity are left out, because only concrete
            // types can be placed on the designer canvas.
            var allActivityTypes = assemblyWithActivities.GetExportedTypes()
                .Where(t => t.IsClass && !t.IsAbstract && activityType.IsAssignableFrom(t));
            foreach (var type in allActivityTypes)
                builder.AddDefaultEditors(type);
        }
        
        /// <summary>
        /// Lists the activities that stay visible when portable designers are shown; adding a type
        /// here keeps it out of the hiding loop in AddBrowsableFalseAttribute.
        /// </summary>
        private IEnumerable<Type> GetPortableActivityTypes()
        {
            yield return typeof(DocumentAppendText);
            yield return typeof(DocumentReadText);
            yield return typeof(DocumentReplaceText);
        }

        /// <summary>
        /// Returns the activities assembly first and this design assembly second, as two separate
        /// entries.
        /// </summary>
        protected override IEnumerable<Assembly> GetAssemblies()
        {
            yield return typeof(WordApplicationScope).Assembly; // Shared
            yield return typeof(DesignerMetadata).Assembly; // Business specific
        }

        /// <summary>
        /// Returns an empty sequence, so no type is reported as being only in this package.
        /// </summary>
        protected override IEnumerable<Type> GetBusinessSpecificTypes()
        {
            // Types that are only in this package should be listed here
            return Enumerable.Empty<Type>();
        }

        /// <summary>
        /// Yields the scope and eleven Word activities; the Document* and sensitivity label
        /// activities are not listed.
        /// </summary>
        protected override IEnumerable<Type> GetSharedTypes()
        {
            // Shared types in 'UiPath.Word.Activities' should be listed here
            yield return typeof(WordApplicationScope);
            yield return typeof(WordReadText);
            yield return typeof(WordPasteFromClipboard);
            yield return typeof(WordAppendText);
            yield return typeof(WordAddImage);
            yield return typeof(WordReplaceText);
            yield return typeof(WordReplacePicture);
            yield return typeof(WordExportToPdf);
            yield return typeof(WordSetBookmarkContent);
            yield return typeof(WordInsertDataTable);
            yield return typeof(WordInsertHyperlink);
            yield return typeof(WordSaveAs);
        }

        /// <summary>
        /// Empty, which makes the feature-flag branch of AddBrowsableFalseAttribute hide nothing.
        /// </summary>
        protected override IEnumerable<Type> GetLegacyTypes()
        {
            return Enumerable.Empty<Type>();
        }

        /// <summary>
        /// Set only by Initialize when it receives a non-null IWorkflowDesignApi, and read by
        /// AddBrowsableFalseAttribute; it stays null until then.
        /// </summary>
        private IWorkflowDesignApi _wfDesignApi;
    }
}
