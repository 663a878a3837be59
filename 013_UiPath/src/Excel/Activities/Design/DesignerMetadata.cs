/*
 * Registers design-time metadata for the Excel and CSV activities with the workflow designer.
 * Initialize keeps the Studio design API when it is given one and passes it to the API registry,
 * window helper and project language helper. Register then runs a fixed series of steps that all
 * add attributes to one builder, and publishes the finished table to MetadataStore once at the
 * end. The visibility step reads the API stored by Initialize, a registry setting and the Profile
 * value to decide which types to hide.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using UiPath.Excel.Activities.Design.ApiRegistration;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Design.Utils;
using Resources = UiPath.Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design;

namespace UiPath.Excel.Activities.Design
{
    public partial class DesignerMetadata : DesignerMetadataBase, IRegisterMetadata
    {
        private const string ProjectTypePortable = "Portable";
        private Studio.Activities.Api.IWorkflowDesignApi _wfDesignApi;

        public void Initialize(object api)
        {
            // Any other object is ignored and leaves _wfDesignApi null, which later makes
            // AddBrowsableFalseAttribute act as if the toolbox filter feature were absent.
            if (api is Studio.Activities.Api.IWorkflowDesignApi wfDesignApi)
            {
                _wfDesignApi = wfDesignApi;
                Design.ApiRegistration.StudioApiRegistry.RegisterAllApis(wfDesignApi);
                UiPath.Shared.Activities.Design.Utils.WindowHelper.Initialize(wfDesignApi);
                ProjectLanguageUtil.Initialize(wfDesignApi);
            }
        }

        public void Register()
        {
            // Every step below writes into this one builder, so the table is built and published
            // in a single call at the end.
            var builder = new AttributeTableBuilder();
            AddDesigners(builder);
            AddDisplayNames(builder);
            AddBusinessAttributes(builder);
            AddPropertyEditors(builder);
            SetCategories(builder);
            AddDescription(builder);
            AddDisplayNameToActivities(builder, typeof(UiPath.CSV.Activities.ReadCsvFile).Assembly, "DisplayName", new DisplayNameAttribute(Resources.DisplayName));
            AddBrowsableFalseAttribute(builder);
            HideFeatureFlags();
            MetadataStore.AddAttributeTable(builder.CreateTable());
        }

        /// <summary>
        /// Lazy sequence, used only as the set of types that stay visible when designers for
        /// portable projects are shown.
        /// </summary>
        private IEnumerable<Type> GetPortableActivityTypes()
        {
            yield return typeof(AppendRange);
            yield return typeof(CreatePivotTable);
            yield return typeof(CreateTable);
            yield return typeof(GetTableRange);
            yield return typeof(ReadCell);
            yield return typeof(ReadCellFormula);
            yield return typeof(ReadColumn);
            yield return typeof(ReadRange);
            yield return typeof(ReadRow);
            yield return typeof(WriteCell);
            yield return typeof(WriteRange);
            yield return typeof(UiPath.CSV.Activities.AppendCsvFile);
            yield return typeof(UiPath.CSV.Activities.ReadCsvFile);
            yield return typeof(UiPath.CSV.Activities.WriteCsvFile);
            yield return typeof(UiPath.CSV.Activities.AppendWriteCsvFile);
        }

        private static void AddPropertyEditors(AttributeTableBuilder builder)
        {
            var assembly = typeof(ExcelReadRange).Assembly;
            var activityType = typeof(Activity);
            // Only concrete classes from the assembly holding ExcelReadRange qualify; a class
            // deriving from CodeActivity<T> is an ActivityWithResult and so gets no default
            // editors here.
            foreach (var typeToProcess in from t in assembly.GetExportedTypes()
                                          where t.IsClass
                                          where !t.IsAbstract
                                          where !t.IsSubclassOf(typeof(ActivityWithResult))
                                          where t.IsSubclassOf(activityType)
                                          select t)
            {
                AttributeTableBuilderEditors.AddDefaultEditors(builder, typeToProcess);
            }
        }

        private void AddBrowsableFalseAttribute(AttributeTableBuilder builder)
        {
            // A null API gives null, and null != true, so both a missing API and a false feature
            // check take the HideTypes path.
            if (_wfDesignApi?.HasFeature("ActivitiesToolboxItemFilterV1") != true)
                HideTypes(builder);
            else
            {
                foreach (var type in GetLegacyTypes())
                    builder.AddCustomAttributes(type, new BrowsableAttribute(false));
            }
            // This hiding adds to the first branch: every type from GetAllTypes that is not in the
            // portable list is also marked not browsable.
            if (StudioApiRegistry.GetApi<DesignersForPortableApiRegistration>().ShowDesignersForPortable)
            {
                var portableTypes = GetPortableActivityTypes();
                foreach (var type in GetAllTypes().Except(portableTypes))
                    builder.AddCustomAttributes(type, new BrowsableAttribute(false));
            }
            // Profile comes from the base class; under "Business" only SequenceX is hidden here.
            if (Profile == "Business")
                builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SequenceX), new BrowsableAttribute(false));
        }
    }
}
