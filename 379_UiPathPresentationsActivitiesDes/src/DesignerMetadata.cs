/*
 * Attaches Studio design-time metadata to the PowerPoint activities of the activity assembly:
 * designers, display names, toolbox categories, descriptions, colour and assistant info, default
 * property editors and, in one mode, hidden toolbox entries. The host first passes its design API
 * to Initialize, which sets up the shared helpers and fills StudioApiRegistry. It then calls
 * Register, which runs a fixed chain of private helpers over a single AttributeTableBuilder and
 * publishes the finished table to MetadataStore once. Profile must be set before both calls,
 * because it feeds DesignTimeHelpers and every category placement. AddBrowsableFalseAttribute
 * reads from the registry that Initialize fills, so Initialize has to run before Register.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UiPath.Presentations.Activities.Design.ApiRegistration;
using UiPath.Presentations.Activities.Design.Descriptors;
using UiPath.Presentations.Activities.Design.Properties;
using UiPath.Presentations.Activities.Design.Services;
using UiPath.Presentations.Activities.Design.Services.Helpers;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Design.Utils;
using UiPath.Studio.Activities.Api;
using Resources = UiPath.Presentations.Activities.Design.Properties.UiPath_Presentations_Activities_Design;

namespace UiPath.Presentations.Activities.Design
{
    [ExcludeFromCodeCoverage]
    public class DesignerMetadata : IRegisterMetadata
    {
        /// <summary>
        /// Passed to DesignTimeHelpers in Initialize and to every AddCategoryForProfile call in
        /// SetCategories, so it must be assigned before either method runs.
        /// </summary>
        public string Profile { get; set; }
        public string ProjectType { get; set; }

        /// <summary>
        /// Takes the API as a plain object; anything that is not an IWorkflowDesignApi, including
        /// null, skips every initialisation step below. SmartPathsHelper is set up first, then
        /// DesignTimeHelpers, then the API registry, then project language support.
        /// </summary>
        public void Initialize(object api)
        {
            if (api is IWorkflowDesignApi designApi)
            {
                SmartPathsHelper.Initialize(designApi);
                // The "ProjectPropertiesV1" feature flag decides which DesignTimeHelpers overload
                // runs. Hosts that report the feature also hand over the design API; hosts that
                // don't report it get an initialisation based on the profile alone.
                if (designApi != null && designApi.HasFeature("ProjectPropertiesV1"))
                {
                    DesignTimeHelpers.Initialise(Profile, designApi);
                }
                else
                {
                    DesignTimeHelpers.Initialise(Profile);
                }
                // Fills the registry that AddBrowsableFalseAttribute later queries with GetApi
                // during Register.
                StudioApiRegistry.RegisterAllApis(designApi);
                ProjectLanguageUtil.Initialize(designApi);
            }
        }

        /// <summary>
        /// Every helper adds to the same builder, and CreateTable is called only after all of them
        /// have run, so all the attributes land in one table added to MetadataStore in a single
        /// call. A helper moved after CreateTable would have no effect on the published table.
        /// </summary>
        public void Register()
        {
            var builder = new AttributeTableBuilder();
            AddBusinessAttributes(builder);
            SetCategories(builder);
            AddDescription(builder);
            AddDesigners(builder);
            AddBrowsableFalseAttribute(builder);
            AddPropertyEditors(builder);
            MetadataStore.AddAttributeTable(builder.CreateTable());
        }

        /// <summary>
        /// Finds its targets by reflection rather than from a hand-kept list. Every exported type
        /// of the assembly that holds PowerPointApplicationScope is checked, and only concrete
        /// classes assignable to System.Activities.Activity get default editors. An abstract
        /// activity base or a non-activity helper class is skipped, while a newly added public
        /// activity is picked up with no change here.
        /// </summary>
        private static void AddPropertyEditors(AttributeTableBuilder builder)
        {
            var activityType = typeof(Activity);
            foreach (var type in typeof(PowerPointApplicationScope).Assembly.GetExportedTypes()
                .Where(t => t.IsClass && !t.IsAbstract && activityType.IsAssignableFrom(t)))
            {
                builder.AddDefaultEditors(type);
            }
        }

        /// <summary>
        /// Pairs each activity type with its designer and its localized display name. Some pairs
        /// use AddCustomAttributes with explicit DesignerAttribute and DisplayNameAttribute, others
        /// use the generic AddDesigner and AddDisplayName helpers; the two styles register the same
        /// kinds of attribute. Each pair has to stay together, or an activity ends up with a
        /// designer but the default name, or the reverse.
        /// </summary>
        private static void AddDesigners(AttributeTableBuilder builder)
        {
            builder.AddCustomAttributes(typeof(PowerPointApplicationScope), new DesignerAttribute(typeof(PowerPointApplicationScopeDesigner)));
            builder.AddDisplayName<PowerPointApplicationScope>(Resources.PowerPointApplicationScope_Title);
            builder.AddCustomAttributes(typeof(InsertSlide), new DesignerAttribute(typeof(InsertSlideDesigner)));
            builder.AddCustomAttributes(typeof(InsertSlide), new DisplayNameAttribute(Resources.InsertSlide));
            builder.AddCustomAttributes(typeof(DeleteSlide), new DesignerAttribute(typeof(DeleteSlideDesigner)));
            builder.AddCustomAttributes(typeof(DeleteSlide), new DisplayNameAttribute(Resources.DeleteSlide));
            builder.AddCustomAttributes(typeof(InsertTextInPresentation), new DesignerAttribute(typeof(InsertTextInPresentationDesigner)));
            builder.AddCustomAttributes(typeof(InsertTextInPresentation), new DisplayNameAttribute(Resources.InsertTextInPresentation_DisplayName));
            builder.AddCustomAttributes(typeof(FindAndReplaceTextInPresentation), new DesignerAttribute(typeof(FindAndReplaceTextInPresentationDesigner)));
            builder.AddCustomAttributes(typeof(FindAndReplaceTextInPresentation), new DisplayNameAttribute(Resources.FindAndReplaceTextInPresentationDesigner_DisplayName));
            builder.AddCustomAttributes(typeof(SavePresentationAsPdf), new DesignerAttribute(typeof(SavePresentationAsPdfDesigner)));
            builder.AddCustomAttributes(typeof(SavePresentationAsPdf), new DisplayNameAttribute(Resources.SavePresentationAsPdf));
            builder.AddCustomAttributes(typeof(ReplaceShapeWithMedia), new DesignerAttribute(typeof(ReplaceShapeWithMediaDesigner)));
            builder.AddCustomAttributes(typeof(ReplaceShapeWithMedia), new DisplayNameAttribute(Resources.ReplaceShapeWithMedia_DisplayName));
            builder.AddCustomAttributes(typeof(ReplaceShapeWithDataTable), new DesignerAttribute(typeof(ReplaceShapeWithDataTableDesigner)));
            builder.AddCustomAttributes(typeof(ReplaceShapeWithDataTable), new DisplayNameAttribute(Resources.ReplaceShapeWithDataTable_DisplayName));
            builder.AddDesigner<InsertFile, InsertFileDesigner>();
            builder.AddDisplayName<InsertFile>(Resources.InsertFile_DisplayName);
            builder.AddCustomAttributes(typeof(RunMacro), new DesignerAttribute(typeof(RunMacroDesigner)));
            builder.AddDisplayName<RunMacro>(Resources.RunMacro_Title);
            builder.AddCustomAttributes(typeof(CopyPasteSlide), new DesignerAttribute(typeof(CopyPasteSlideDesigner)));
            builder.AddDisplayName<CopyPasteSlide>(Resources.CopyPasteSlide_DisplayName);
            // RunMacroArgument and the slide-content modification types below get designers and
            // display names here. SetCategories and AddDescription do not list them.
            builder.AddCustomAttributes(typeof(RunMacroArgument), new DesignerAttribute(typeof(RunMacroArgumentDesigner)));
            builder.AddDisplayName<RunMacroArgument>(Resources.RunMacro_ArgumentTitle);
            builder.AddDesigner<SavePresentationFileAs, SavePresentationFileAsDesigner>();
            builder.AddDisplayName<SavePresentationFileAs>(Resources.SavePresentationFileAsTitle);
            builder.AddDesigner<PasteIntoSlide, PasteIntoSlideDesigner>();
            builder.AddDisplayName<PasteIntoSlide>(Resources.PasteIntoSlide_DisplayName);
            builder.AddDesigner<FormatSlideContent, FormatSlideContentDesigner>();
            builder.AddDisplayName<FormatSlideContent>(Resources.FormatSlideContent_ActivityTitle);
            builder.AddDesigner<ZIndexFormatSlideModification, ZIndexFormatSlideModificationDesigner>();
            builder.AddDisplayName<ZIndexFormatSlideModification>(Resources.FormatSlideContent_ZIndexModification_ActivityTitle);
            builder.AddDesigner<FontSizeFormatSlideContentModification, FontSizeFormatSlideModificationDesigner>();
            builder.AddDisplayName<FontSizeFormatSlideContentModification>(Resources.FormatSlideContent_FontSizeModification_ActivityTitle);
            builder.AddDesigner<ChangeShapeNameSlideContentModification, ChangeShapeNameSlideModificationDesigner>();
            builder.AddDisplayName<ChangeShapeNameSlideContentModification>(Resources.FormatSlideContent_ChangeShapeNameSlideModification_ActivityTitle);
            builder.AddDesigner<PptDocumentAddTextToSlide, PptDocumentAddTextToSlideDesigner>();
            builder.AddDisplayName<PptDocumentAddTextToSlide>(Resources.PptDocumentInsertTextInPresentation_DisplayName);
            builder.AddDesigner<PptDocumentFindAndReplaceTextInPresentation, PptDocumentFindAndReplaceTextInPresentationDesigner>();
            builder.AddDisplayName<PptDocumentFindAndReplaceTextInPresentation>(Resources.PptDocumentFindAndReplaceTextInPresentationDesigner_DisplayName);
            builder.AddDesigner<PptDocumentInsertSlide, PptDocumentInsertSlideDesigner>();
            builder.AddDisplayName<PptDocumentInsertSlide>(Resources.PptDocumentInsertSlide_DisplayName);
            builder.AddDesigner<PptDocumentDeleteSlide, PptDocumentDeleteSlideDesigner>();
            builder.AddDisplayName<PptDocumentDeleteSlide>(Resources.PptDocumentDeleteSlide_DisplayName);
            builder.AddDesigner<PptDocumentReplaceShapeWithDataTable, PptDocumentReplaceShapeWithDataTableDesigner>();
            builder.AddDisplayName<PptDocumentReplaceShapeWithDataTable>(Resources.PptDocumentReplaceShapeWithDataTable_DisplayName);
            builder.AddDesigner<PptDocumentReplaceShapeWithMedia, PptDocumentReplaceShapeWithMediaDesigner>();
            builder.AddDisplayName<PptDocumentReplaceShapeWithMedia>(Resources.PptDocumentReplaceShapeWithMedia_DisplayName);
            builder.AddDesigner<PptDocumentFormatSlideContent, PptDocumentFormatSlideContentDesigner>();
            builder.AddDisplayName<PptDocumentFormatSlideContent>(Resources.PptDocumentFormatSlideContent_ActivityTitle);
            // Cross-platform modification types are paired with the PptDocument-prefixed
            // designers, not the ones used by FormatSlideContent's modification types above.
            builder.AddDesigner<ShapeZOrderSlideContentModification, PptDocumentZOrderModificationDesigner>();
            builder.AddDisplayName<ShapeZOrderSlideContentModification>(Resources.PptDocumentFormatSlideContent_ZIndexModification_ActivityTitle);
            builder.AddDesigner<ShapeFontSizeSlideContentModification, PptDocumentFontSizeModificationDesigner>();
            builder.AddDisplayName<ShapeFontSizeSlideContentModification>(Resources.PptDocumentFormatSlideContent_FontSizeModification_ActivityTitle);
            builder.AddDesigner<ShapeChangeNameSlideContentModification, PptDocumentChangeNameModificationDesigner>();
            builder.AddDisplayName<ShapeChangeNameSlideContentModification>(Resources.PptDocumentFormatSlideContent_ChangeShapeNameSlideModification_ActivityTitle);
            // The two sensitivity-label activities get designers, names and categories, but
            // neither AddDescription nor AddBusinessAttributes lists them.
            builder.AddDesigner<GetSensitivityLabel, GetSensitivityLabelDesigner>();
            builder.AddDisplayName<GetSensitivityLabel>(Resources.GetSensitivityLabel_DisplayName);
            builder.AddDesigner<AddSensitivityLabel, AddSensitivityLabelDesigner>();
            builder.AddDisplayName<AddSensitivityLabel>(Resources.AddSensitivityLabel_DisplayName);
        }

        /// <summary>
        /// Builds two pairs of category paths by joining resource strings with dots and passes both
        /// of each pair, along with Profile, to AddCategoryForProfile for every activity in that
        /// group. With CategoryAppIntegration "A" and CategoryPowerPoint "P", the classic
        /// activities get root "P" and sub "A.P".
        /// </summary>
        private void SetCategories(AttributeTableBuilder builder)
        {
            // Only this root path falls back to an empty string when the resource is null. The
            // interpolated paths need no fallback, because C# interpolation already renders a null
            // value as an empty string.
            var rootCategory = Resources.CategoryPowerPoint ?? "";
            var subCategory = $"{Resources.CategoryAppIntegration}.{Resources.CategoryPowerPoint}";
            builder.AddCategoryForProfile<PowerPointApplicationScope>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<InsertSlide>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<DeleteSlide>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<InsertTextInPresentation>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<FindAndReplaceTextInPresentation>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<SavePresentationAsPdf>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<ReplaceShapeWithMedia>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<InsertFile>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<ReplaceShapeWithDataTable>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<RunMacro>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<SavePresentationFileAs>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<CopyPasteSlide>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<PasteIntoSlide>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<FormatSlideContent>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<AddSensitivityLabel>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<GetSensitivityLabel>(Profile, rootCategory, subCategory);
            // CrossPlatform
            rootCategory = $"{Resources.CategoryPowerPoint}.{Resources.CategoryCrossPlatform}";
            subCategory =
                $"{Resources.CategoryAppIntegration}.{Resources.CategoryPowerPoint}.{Resources.CategoryCrossPlatform}";
            // These seven types match the list in GetPortableActivityTypes.
            builder.AddCategoryForProfile<PptDocumentAddTextToSlide>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<PptDocumentFindAndReplaceTextInPresentation>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<PptDocumentInsertSlide>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<PptDocumentDeleteSlide>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<PptDocumentReplaceShapeWithDataTable>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<PptDocumentFormatSlideContent>(Profile, rootCategory, subCategory);
            builder.AddCategoryForProfile<PptDocumentReplaceShapeWithMedia>(Profile, rootCategory, subCategory);
        }

        /// <summary>
        /// Classic descriptions come from this design assembly's Resources. Cross-platform
        /// descriptions are read from the activities assembly's own resource class, which is why
        /// those lines name it in full rather than through the alias.
        /// </summary>
        private void AddDescription(AttributeTableBuilder builder)
        {
            #region PowerPoint

            builder.AddDescription<PowerPointApplicationScope>(Resources.PowerPointApplicationScope_Description);
            builder.AddDescription<InsertSlide>(Resources.InsertSlide_Description);
            builder.AddDescription<DeleteSlide>(Resources.DeleteSlide_Description);
            builder.AddDescription<InsertTextInPresentation>(Resources.InsertTextInPresentation_Description);
            builder.AddDescription<SavePresentationAsPdf>(Resources.SavePresentationAsPdf_Description);
            builder.AddDescription<FindAndReplaceTextInPresentation>(Resources.FindAndReplaceTextInPresentation_Description);
            builder.AddDescription<ReplaceShapeWithMedia>(Resources.ReplaceShapeWithMedia_Description);
            builder.AddDescription<ReplaceShapeWithDataTable>(Resources.ReplaceShapeWithDataTable_Description);
            builder.AddDescription<InsertFile>(Resources.InsertFile_Description);
            builder.AddDescription<RunMacro>(Resources.RunMacro_Description);
            builder.AddDescription<SavePresentationFileAs>(Resources.SavePresentationFileAs_Description);
            builder.AddDescription<CopyPasteSlide>(Resources.CopyPasteSlide_Description);
            builder.AddDescription<PasteIntoSlide>(Resources.PasteIntoSlide_Description);
            builder.AddDescription<FormatSlideContent>(Resources.FormatSlideContent_ActivtyDescription);

            #endregion

            #region	PowerPointCrossPlatform

            builder.AddDescription<PptDocumentAddTextToSlide>(UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.InsertTextInPresentation_CrossPlatform_Description);
            builder.AddDescription<PptDocumentInsertSlide>(UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.InsertSlide_CrossPlatform_Description);
            builder.AddDescription<PptDocumentDeleteSlide>(UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.DeleteSlide_CrossPlatform_Description);
            builder.AddDescription<PptDocumentFindAndReplaceTextInPresentation>(UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.FindAndReplaceTextInPresentation_CrossPlatform_Description);
            builder.AddDescription<PptDocumentReplaceShapeWithDataTable>(UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.ReplaceShapeWithDataTable_CrossPlatform_Description);
            builder.AddDescription<PptDocumentFormatSlideContent>(UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.FormatSlideContentActivity_CrossPlatform_Description);
            builder.AddDescription<PptDocumentReplaceShapeWithMedia>(UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.ReplaceShapeWithMedia_CrossPlatform_Description);

            #endregion

        }

        /// <summary>
        /// Sets the colour and, where one exists, the expression assistant for each classic
        /// activity. The shared activityInfoAttribute instance carries only the colour and is
        /// attached to every type that needs no assistant, so one object is reused across several
        /// registrations. Cross-platform PptDocument types get no ActivityInfoAttribute here.
        /// </summary>
        private void AddBusinessAttributes(AttributeTableBuilder builder)
        {
            var activityInfoAttribute = new ActivityInfoAttribute { Color = "#B35037" };
            // Only the scope activity is marked as a card, with a card information provider and a
            // scope assistant in addition to its expression assistant.
            builder.AddCustomAttributes(typeof(PowerPointApplicationScope), new ActivityInfoAttribute { Color = "#B35037", ExpressionAssistant = typeof(PowerPointApplicationScopeAssistant), CardInformationProvider = typeof(PowerPointCardInfo), IsCard = true, ScopeAssistant = typeof(PowerPointScope) });
            // The UI automation provider is registered by its assembly-qualified type name as a
            // string value under the "UIAutomationProvider" key, not as a Type object.
            builder.AddCustomAttributes(typeof(PowerPointApplicationScope), new MetadataInfoAttribute { Key = "UIAutomationProvider", Value = typeof(PowerPointDesignTimeUiAutomationProvider).AssemblyQualifiedName });
            builder.AddCustomAttributes(typeof(InsertSlide), new ActivityInfoAttribute { Color = "#B35037", ExpressionAssistant = typeof(InsertSlideAssistant) });
            builder.AddCustomAttributes(typeof(DeleteSlide), new ActivityInfoAttribute { Color = "#B35037", ExpressionAssistant = typeof(DeleteSlideAssistant) });
            builder.AddCustomAttributes(typeof(InsertTextInPresentation), new ActivityInfoAttribute { Color = "#B35037", ExpressionAssistant = typeof(InsertTextInPresentationAssistant) });
            builder.AddCustomAttributes(typeof(SavePresentationAsPdf), new ActivityInfoAttribute { Color = "#B35037", ExpressionAssistant = typeof(SavePresentationAsPdfAssistant) });
            builder.AddCustomAttributes(typeof(FindAndReplaceTextInPresentation), new ActivityInfoAttribute { Color = "#B35037", ExpressionAssistant = typeof(SavePresentationAsPdfAssistant) });
            builder.AddCustomAttributes(typeof(ReplaceShapeWithMedia), new ActivityInfoAttribute { Color = "#B35037", ExpressionAssistant = typeof(ReplaceShapeWithMediaAssistant) });
            builder.AddCustomAttributes(typeof(ReplaceShapeWithDataTable), new ActivityInfoAttribute { Color = "#B35037", ExpressionAssistant = typeof(ReplaceShapeWithDataTableAssistant) });
            builder.AddCustomAttributes(typeof(InsertFile), new ActivityInfoAttribute { Color = "#B35037", ExpressionAssistant = typeof(InsertFileAssistant) });
            builder.AddCustomAttributes(typeof(RunMacro), new ActivityInfoAttribute { Color = "#B35037", ExpressionAssistant = typeof(RunMacroAssistant) });
            builder.AddCustomAttributes(typeof(RunMacroArgument), activityInfoAttribute);
            builder.AddCustomAttributes(typeof(SavePresentationFileAs), activityInfoAttribute);
            builder.AddCustomAttributes(typeof(CopyPasteSlide), activityInfoAttribute);
            builder.AddCustomAttributes(typeof(PasteIntoSlide), new ActivityInfoAttribute { Color = "#B35037", ExpressionAssistant = typeof(PasteIntoSlideAssistant) });
            builder.AddCustomAttributes(typeof(FormatSlideContent), new ActivityInfoAttribute { Color = "#B35037", ExpressionAssistant = typeof(FormatSlideContentAssistant) });
            builder.AddCustomAttributes(typeof(FontSizeFormatSlideContentModification), activityInfoAttribute);
            builder.AddCustomAttributes(typeof(ZIndexFormatSlideModification), activityInfoAttribute);
            builder.AddCustomAttributes(typeof(ChangeShapeNameSlideContentModification), activityInfoAttribute);
        }
        
        /// <summary>
        /// Does nothing unless the registered DesignersForPortableApiRegistration reports
        /// ShowDesignersForPortable. When it does, every exported activity and activity factory
        /// except the portable list is marked BrowsableAttribute.No. For example, if GetAllTypes
        /// yields InsertSlide and PptDocumentInsertSlide, only InsertSlide is hidden.
        /// </summary>
        private void AddBrowsableFalseAttribute(AttributeTableBuilder builder)
        {
            if (UiPath.Presentations.Activities.Design.ApiRegistration.StudioApiRegistry.GetApi<UiPath.Presentations.Activities.Design.ApiRegistration.DesignersForPortableApiRegistration>().ShowDesignersForPortable)
            {
                // Except compares Type objects by default equality and also drops duplicates, so a
                // type returned by both AssemblyHelper calls receives the attribute only once.
                foreach (Type type in GetAllTypes().Except(GetPortableActivityTypes()))
                {
                    builder.AddCustomAttributes(type, BrowsableAttribute.No);
                }
            }
        }

        /// <summary>
        /// Acts as the allow-list in portable mode. A new cross-platform activity that GetAllTypes
        /// returns but this list does not will be hidden whenever ShowDesignersForPortable is true.
        /// </summary>
        private IEnumerable<Type> GetPortableActivityTypes()
        {
            yield return typeof(PptDocumentAddTextToSlide);
            yield return typeof(PptDocumentInsertSlide);
            yield return typeof(PptDocumentDeleteSlide);
            yield return typeof(PptDocumentFindAndReplaceTextInPresentation);
            yield return typeof(PptDocumentReplaceShapeWithDataTable);
            yield return typeof(PptDocumentFormatSlideContent);
            yield return typeof(PptDocumentReplaceShapeWithMedia);
        }

        /// <summary>
        /// Collects candidates from the activity assembly in two passes, exported activities and
        /// then exported activity factories, into one list. Duplicates are not removed here; the
        /// Except call in AddBrowsableFalseAttribute removes them.
        /// </summary>
        private IEnumerable<Type> GetAllTypes()
        {
            var types = new List<Type>();
            var assembly = typeof(PowerPointApplicationScope).Assembly;
            types.AddRange(AssemblyHelper.GetExportedActivities(assembly, true));
            types.AddRange(AssemblyHelper.GetExportedActivityFactories(assembly));
            return types;
        }
    }
}
