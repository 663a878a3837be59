/*
 * Registers design-time metadata for the Excel business activities and the CSV activities, and
 * supplies the fixed type and assembly lists returned by the DesignerMetadataBase overrides.
 * AddBusinessAttributes gives each listed activity type an ActivityInfoAttribute. Types that need
 * only the Excel color share one attribute object, while types that need an expression assistant,
 * a scope assistant or card behavior get an instance of their own. It also attaches a UI
 * automation metadata entry to the application card, and nullable value editors to several
 * ExcelProcessScopeX properties. The Get overrides are iterators that yield hard-coded lists of
 * shared, business-specific and legacy types and the two assemblies involved.
 */
using System;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using UiPath.CSV.Activities;

using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Business.ChartModifications;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Design.Editors;
using UiPath.Excel.Activities.Design.Services;

using UiPath.Excel.Activities.Windows.Business;

namespace UiPath.Excel.Activities.Design
{
    public partial class DesignerMetadata : DesignerMetadataBase, IRegisterMetadata
    {
        /// <summary>
        /// The Excel color literal is repeated in every separately built ActivityInfoAttribute
        /// below, as well as in the shared one. Changing the color means editing each occurrence,
        /// or activities with their own instance will show a different color from those using the
        /// shared one.
        /// </summary>
        private void AddBusinessAttributes(AttributeTableBuilder builder)
        {
            // One instance is passed to every type that needs nothing beyond the color. Settings
            // such as an assistant therefore cannot go on this object without affecting all of
            // those types.
            var businessActivityInfoAttribute = new ActivityInfoAttribute 
            { 
                Color = "#008575"
            };

            // The application card is the only type here marked IsCard and given a
            // CardInformationProvider. This single attribute carries its whole card configuration:
            // color, expression assistant, card info provider and scope assistant.
            builder.AddCustomAttributes(typeof(ExcelApplicationCard), new ActivityInfoAttribute()
            {
                Color = "#008575",
                ExpressionAssistant = typeof(ExcelApplicationCardAssistant),
                CardInformationProvider = typeof(ExcelCardInfo),
                IsCard = true,
                ScopeAssistant = typeof(ExcelApplicationCardDescriptor)
            });

            // A second attribute on the same type is a key/value metadata entry. Its value is the
            // assembly-qualified name string of the design-time UI automation provider, so the
            // provider is identified by name rather than by a Type object.
            builder.AddCustomAttributes(typeof(ExcelApplicationCard),
                new MetadataInfoAttribute {
                    Key = "UIAutomationProvider",
                    Value = typeof(ExcelDesignTimeUiAutomationProvider).AssemblyQualifiedName
                }
            );

            // ExcelForEachRow, which is yielded as a legacy type, gets the same expression
            // assistant and the same scope descriptor as ExcelForEachRowX. Each of the two
            // receives its own attribute instance.
            builder.AddCustomAttributes(typeof(ExcelForEachRow),
                new ActivityInfoAttribute()
                {
                    Color = "#008575",
                    ExpressionAssistant = typeof(ExcelForEachRowAssistant),
                    ScopeAssistant = typeof(ExcelForEachRowXDescriptor)
                });

            builder.AddCustomAttributes(typeof(ExcelForEachRowX),
                new ActivityInfoAttribute()
                {
                    Color = "#008575",
                    ExpressionAssistant = typeof(ExcelForEachRowAssistant),
                    ScopeAssistant = typeof(ExcelForEachRowXDescriptor)
                });

            // Types that take only the color reuse the shared instance.
            builder.AddCustomAttributes(typeof(CreateTableX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(CopyPasteRangeX), businessActivityInfoAttribute);

            // Same color as the shared attribute, but a separate instance so that AppendRangeX can
            // carry its own expression assistant.
            builder.AddCustomAttributes(
                typeof(AppendRangeX),
                new ActivityInfoAttribute
                {
                    ExpressionAssistant = typeof(AppendRangeXAssistant),
                    Color = "#008575"
                }
            );

            builder.AddCustomAttributes(typeof(RefreshPivotTableX), businessActivityInfoAttribute);

            builder.AddCustomAttributes(typeof(VLookupX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(LookupX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(MatchFunctionX), businessActivityInfoAttribute);
            // FilterX and FilterPivotTableX each point to a distinct assistant type, so each needs
            // its own attribute instance.
            builder.AddCustomAttributes(typeof(FilterX),
                new ActivityInfoAttribute()
                {
                    Color = "#008575",
                    ExpressionAssistant = typeof(FilterXAssistant)
                }
                );
            builder.AddCustomAttributes(typeof(FilterPivotTableX),
                new ActivityInfoAttribute()
                {
                    Color = "#008575",
                    ExpressionAssistant = typeof(FilterPivotTableXAssistant)
                }
                );

            builder.AddCustomAttributes(typeof(WriteCellX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(TextToColumnsX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(InsertSheetX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(PivotTableFieldX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(RenameSheetX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(DeleteSheetX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(DuplicateSheetX), businessActivityInfoAttribute);

            // FindFirstLastDataRowX, DeleteColumnX and SortX follow the same pattern: the Excel
            // color plus one activity-specific assistant. SortColumnX, registered right after
            // them, only takes the shared attribute.
            builder.AddCustomAttributes(typeof(FindFirstLastDataRowX),
              new ActivityInfoAttribute
              {
                  Color = "#008575",
                  ExpressionAssistant = typeof(FindFirstLastDataRowXAssistant)
              });
            builder.AddCustomAttributes(typeof(DeleteColumnX),
                new ActivityInfoAttribute
                {
                    Color = "#008575",
                    ExpressionAssistant = typeof(DeleteColumnXAssistant)
                });
            builder.AddCustomAttributes(typeof(SortX),
                        new ActivityInfoAttribute
                        {
                            Color = "#008575",
                            ExpressionAssistant = typeof(SortXAssistant)
                        });

            builder.AddCustomAttributes(typeof(SortColumnX), businessActivityInfoAttribute);

            // The three CSV activities use a different color from the Excel activities. They share
            // this second attribute instance among themselves.
            var csvActivityInfoAttribute = new ActivityInfoAttribute
            {
                Color = "#1FA384"
            };
            builder.AddCustomAttributes(typeof(ReadCsvFile), csvActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(WriteCsvFile), csvActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(AppendCsvFile), csvActivityInfoAttribute);

            // The legacy CreatePivotTableX and CreatePivotTableXv2, which is yielded as a business
            // type, use the same assistant type. Each has its own attribute object.
            builder.AddCustomAttributes(typeof(CreatePivotTableX),
                new ActivityInfoAttribute
                {
                    Color = "#008575",
                    ExpressionAssistant = typeof(CreatePivotTableXAssistant)
                });
            builder.AddCustomAttributes(typeof(CreatePivotTableXv2),
                new ActivityInfoAttribute
                {
                    Color = "#008575",
                    ExpressionAssistant = typeof(CreatePivotTableXAssistant)
                }
                );
            // RemoveDuplicatesX gets its own instance for its assistant.
            builder.AddCustomAttributes(typeof(RemoveDuplicatesX),
                new ActivityInfoAttribute
                {
                    Color = "#008575",
                    ExpressionAssistant = typeof(RemoveDuplicatesXAssistant)
                });

            // The generic AddCustomAttribute form is used here with the same shared attribute as
            // the typeof-based calls around it.
            builder.AddCustomAttribute<AutoFillX>(businessActivityInfoAttribute);
            builder.AddCustomAttribute<AutoFitX>(businessActivityInfoAttribute);
            builder.AddCustomAttribute<InsertExcelChartX>(businessActivityInfoAttribute);
            builder.AddCustomAttribute<FillRangeX>(businessActivityInfoAttribute);
            // InsertColumnX is the last type in this method given a dedicated instance for an
            // expression assistant alone.
            builder.AddCustomAttributes(typeof(InsertColumnX),
                new ActivityInfoAttribute
                {
                    Color = "#008575",
                    ExpressionAssistant = typeof(InsertColumnXAssistant)
                }
                );
            builder.AddCustomAttribute<DeleteRowsX>(businessActivityInfoAttribute);
            builder.AddCustomAttribute<FormatRangeX>(businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(ExecuteMacroX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(ExecuteMacroArgumentX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(SaveAsPdfX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(InsertRowsX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(SaveExcelFileX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(SaveExcelFileAsX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(ChangePivotTableDataSourceX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(GetCellColorX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(ReadCellFormulaX), businessActivityInfoAttribute);
            // ForEachSheetX, like the two for-each-row activities, gets both an expression
            // assistant and a scope assistant.
            builder.AddCustomAttributes(typeof(ForEachSheetX),
                new ActivityInfoAttribute
                {
                    Color = "#008575",
                    ExpressionAssistant = typeof(ForEachSheetXAssistant),
                    ScopeAssistant = typeof(ForEachSheetXDescriptor)
                });
            builder.AddCustomAttributes(typeof(ClearRangeX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(WriteRangeX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(CopyChartToClipboardX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(UpdateChartX), businessActivityInfoAttribute);
            // The chart modification types receive the Excel color here even though none of them
            // appears in GetBusinessSpecificTypes.
            builder.AddCustomAttributes(typeof(ModifyChartTitleModification), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(ChangeDataRangeModification), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(UpdateAxisTitleModification), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(UpdateAxisBoundsModification), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(ShowHideLegendModification), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(ShowHideDataLabelsModification), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(FindReplaceValueX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(ReadRangeX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(ProtectSheetX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(UnprotectSheetX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(InvokeVBAX), businessActivityInfoAttribute);

            // The Windows-specific range selection activities also take the shared Excel color.
            builder.AddCustomAttributes(typeof(SelectRangeX), businessActivityInfoAttribute);
            builder.AddCustomAttributes(typeof(GetSelectedRangeX), businessActivityInfoAttribute);

            #region Property Editors
            // Each editor is bound by a property-name string, so the strings must match the
            // ExcelProcessScopeX property names exactly. FileConflictResolution, ProcessMode,
            // LaunchMethod, MacroSettings and ExistingProcessAction get
            // NullableEnumPropertyEditor. DisplayAlerts and ShowExcelWindow get
            // NullableBooleanPropertyEditor.
            builder.AddCustomAttributes(typeof(ExcelProcessScopeX),
                "FileConflictResolution",
                new EditorAttribute(typeof(NullableEnumPropertyEditor), typeof(PropertyValueEditor)));
            builder.AddCustomAttributes(typeof(ExcelProcessScopeX),
                "ProcessMode",
                new EditorAttribute(typeof(NullableEnumPropertyEditor), typeof(PropertyValueEditor)));
            builder.AddCustomAttributes(typeof(ExcelProcessScopeX),
                "DisplayAlerts",
                new EditorAttribute(typeof(NullableBooleanPropertyEditor), typeof(PropertyValueEditor)));
            builder.AddCustomAttributes(typeof(ExcelProcessScopeX),
                "ShowExcelWindow",
                new EditorAttribute(typeof(NullableBooleanPropertyEditor), typeof(PropertyValueEditor)));
            builder.AddCustomAttributes(typeof(ExcelProcessScopeX),
                "LaunchMethod",
                new EditorAttribute(typeof(NullableEnumPropertyEditor), typeof(PropertyValueEditor)));
            builder.AddCustomAttributes(typeof(ExcelProcessScopeX),
                "MacroSettings",
                new EditorAttribute(typeof(NullableEnumPropertyEditor), typeof(PropertyValueEditor)));
            builder.AddCustomAttributes(typeof(ExcelProcessScopeX),
                "ExistingProcessAction",
                new EditorAttribute(typeof(NullableEnumPropertyEditor), typeof(PropertyValueEditor)));
            #endregion
        }

        /// <summary>
        /// Attaches one DisplayNameAttribute to the property named propertyName on many activity
        /// types at once. The same attr object is passed for every matching type.
        /// </summary>
        private void AddDisplayNameToActivities(AttributeTableBuilder builder, Assembly assembly, string propertyName, DisplayNameAttribute attr)
        {
            // GetExportedTypes returns only public types, including public nested ones. The filter
            // keeps every type assignable to Activity, abstract ones included. The attribute is
            // added for propertyName whether or not a given type declares such a property.
            foreach (var type in assembly.GetExportedTypes().Where(a => typeof(System.Activities.Activity).IsAssignableFrom(a)))
                builder.AddCustomAttributes(type, propertyName, attr);
        }

        /// <summary>
        /// Yields the four CSV activity types. AppendWriteCsvFile is among them but receives no
        /// ActivityInfoAttribute in AddBusinessAttributes; only the other three do.
        /// </summary>
        protected override IEnumerable<System.Type> GetSharedTypes()
        {
            yield return typeof(ReadCsvFile);
            yield return typeof(AppendCsvFile);
            yield return typeof(WriteCsvFile);
            yield return typeof(AppendWriteCsvFile);
        }

        /// <summary>
        /// A fixed iterator list, re-evaluated on each enumeration, in a set order. It does not
        /// match the attribute registrations one for one. SequenceX, ExportExcelToCsvX,
        /// ReadCellValueX and RefreshDataConnectionsX get no ActivityInfoAttribute above, and
        /// ExcelProcessScopeX gets only property editors. PivotTableFieldX, SortColumnX,
        /// ExecuteMacroArgumentX, InvokeVBAX and the chart modification types get attributes but
        /// are not yielded here.
        /// </summary>
        protected override IEnumerable<System.Type> GetBusinessSpecificTypes()
        {
            yield return typeof(ExcelApplicationCard);
            yield return typeof(SequenceX);
            yield return typeof(ExcelProcessScopeX);
            yield return typeof(ExcelForEachRowX);
            yield return typeof(CreateTableX);
            yield return typeof(RefreshPivotTableX);
            yield return typeof(CopyPasteRangeX);
            yield return typeof(AppendRangeX);
            yield return typeof(WriteCellX);
            yield return typeof(VLookupX);
            yield return typeof(LookupX);
            yield return typeof(MatchFunctionX);
            yield return typeof(FilterX);
            yield return typeof(FilterPivotTableX);
            yield return typeof(CreatePivotTableXv2);
            yield return typeof(TextToColumnsX);
            yield return typeof(InsertSheetX);
            yield return typeof(RenameSheetX);
            yield return typeof(DeleteSheetX);
            yield return typeof(DuplicateSheetX);
            yield return typeof(RemoveDuplicatesX);
            yield return typeof(AutoFillX);
            yield return typeof(AutoFitX);
            yield return typeof(InsertExcelChartX);
            yield return typeof(FillRangeX);
            yield return typeof(DeleteColumnX);
            yield return typeof(InsertColumnX);
            yield return typeof(SortX);
            yield return typeof(DeleteRowsX);
            yield return typeof(FormatRangeX);
            yield return typeof(ExecuteMacroX);
            yield return typeof(SaveAsPdfX);
            yield return typeof(InsertRowsX);
            yield return typeof(SaveExcelFileX);
            yield return typeof(ExportExcelToCsvX);
            yield return typeof(SaveExcelFileAsX);
            yield return typeof(ChangePivotTableDataSourceX);
            yield return typeof(ReadCellValueX);
            yield return typeof(ReadCellFormulaX);
            yield return typeof(GetCellColorX);
            yield return typeof(ForEachSheetX);
            yield return typeof(ClearRangeX);
            yield return typeof(FindFirstLastDataRowX);
            yield return typeof(WriteRangeX);
            yield return typeof(CopyChartToClipboardX);
            yield return typeof(RefreshDataConnectionsX);
            yield return typeof(UpdateChartX);
            yield return typeof(FindReplaceValueX);
            yield return typeof(ReadRangeX);
            yield return typeof(ProtectSheetX);
            yield return typeof(UnprotectSheetX);

            // Windows-specific
            yield return typeof(SelectRangeX);
            yield return typeof(GetSelectedRangeX);
        }

        /// <summary>
        /// Yields the assembly that holds ExcelApplicationCard and this design assembly. Code that
        /// enumerates these, such as AddDisplayNameToActivities, sees types from both.
        /// </summary>
        protected override IEnumerable<Assembly> GetAssemblies()
        {
            yield return typeof(ExcelApplicationCard).Assembly;
            yield return typeof(DesignerMetadata).Assembly;
        }

        /// <summary>
        /// Among these legacy types, only ExcelForEachRow and CreatePivotTableX get an
        /// ActivityInfoAttribute in AddBusinessAttributes. OpenWorkbook, CloseWorkbook and
        /// WithWorkbook get none here.
        /// </summary>
        protected override IEnumerable<System.Type> GetLegacyTypes()
        {
            yield return typeof(OpenWorkbook);
            yield return typeof(CloseWorkbook);
            yield return typeof(WithWorkbook);
            yield return typeof(ExcelForEachRow);
            yield return typeof(CreatePivotTableX);
        }
    }
}
