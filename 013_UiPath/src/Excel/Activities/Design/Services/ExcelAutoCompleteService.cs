/*
 * Produces autocomplete and quick options for Excel-bound designer properties by opening the
 * workbook described in the designer context and asking an option provider for candidates.
 * GetOptions reads workbook options from the context, and an expression selection for row,
 * column-header and pivot-filter types. It then applies the design-time connection and start
 * settings, opens the workbook through the file factory, and uses the first provider whose
 * ShouldApply matches, or else the document-level provider. When a target type is given, it
 * filters the results for that type and nests them under group options by GroupKey.
 * GetQuickOptions adds fixed entries such as refresh-all-pivot-tables and a hosted user-input
 * tool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Services;
using UiPath.Excel;
using UiPath.Excel.Activities.Design.ApiRegistration;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.Business.HostedTools;
using UiPath.Excel.Activities.Design.Common;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services.Helpers;

namespace UiPath.Excel.Activities.Design.Services
{
    /// <summary>
    /// Autocomplete service for Excel related properties
    /// </summary>
    internal class ExcelAutoCompleteService : AutoCompleteService
    {
        /// <summary>
        /// Context key whose value is expected to be the Type of the edited property;
        /// HasExpressionToolForType reads it.
        /// </summary>
        private const string PropertyType = "PropertyType";
        /// <summary>
        /// Lazy wrappers defer the StudioApiRegistry lookups and object construction until the
        /// first Value access, so building the service does no registry work.
        /// </summary>
        private readonly Lazy<IExcelExpressionTranslator> _translatorLazy;
        private readonly Lazy<IHostedToolOptionFactory> _hostedToolOptionFactoryLazy;
        private readonly Lazy<IExcelAddInInstallerService> _excelAddInInstallerServiceLazy;
        private readonly Lazy<IDesignTimePropertySettingsGetter> _designTimePropertySettingsGetter;
        private readonly ISimpleWorkbookFileFactory _excelFileFactory;
        private readonly IDesignTimeExcelProcessInitializer _excelProcessInitializer;
        private readonly IUserInteractionService _userInteractionService;
        private readonly IJsonSerializer _jsonSerializer;

        /// <summary>
        /// Registry-backed constructor: the translator is built from the project's expression
        /// language, and every dependency except the four eagerly created ones below is resolved on
        /// first use.
        /// </summary>
        public ExcelAutoCompleteService()
        {
            _excelAddInInstallerServiceLazy = new Lazy<IExcelAddInInstallerService>(() => StudioApiRegistry.GetApi<ExcelAddInInstallerApiRegistration>());
            _designTimePropertySettingsGetter = new Lazy<IDesignTimePropertySettingsGetter>(() => StudioApiRegistry.GetApi<DesignTimeGetProjectSettingsApiRegistration>());
            _translatorLazy = new Lazy<IExcelExpressionTranslator>(() =>
            {
                var designTimeApi = StudioApiRegistry.GetApi<ProjectPropertiesApiRegistration>();

                return new ExcelExpressionTranslator(designTimeApi.ExpressionLanguage);
            });
            // Reads _translatorLazy.Value, so the hosted-tool factory and all option providers
            // share the same translator instance.
            _hostedToolOptionFactoryLazy = new Lazy<IHostedToolOptionFactory>(() => new HostedToolOptionFactory(_translatorLazy.Value));

            _excelFileFactory = new SimpleWorkbookFileFactory();
            _excelProcessInitializer = DesignTimeExcelProcessInitializer.Instance;
            _userInteractionService = new UserInteractionService();
            _jsonSerializer = new JsonWrapper();
        }

        /// <summary>
        /// Injection constructor: the file factory, process initializer and interaction service are
        /// null-checked here, while the other four are wrapped in Lazy instances that simply return
        /// the passed object.
        /// </summary>
        public ExcelAutoCompleteService(ISimpleWorkbookFileFactory excelFileFactory,
            IDesignTimeExcelProcessInitializer excelProcessInitializer,
            IExcelExpressionTranslator translator,
            IHostedToolOptionFactory hostedToolOptionFactory,
            IUserInteractionService userInteractionService,
            IExcelAddInInstallerService excelAddInInstallerService,
            IDesignTimePropertySettingsGetter designTimePropertySettingsGetter)
        {
            _hostedToolOptionFactoryLazy = new Lazy<IHostedToolOptionFactory>(() => hostedToolOptionFactory);
            _excelAddInInstallerServiceLazy = new Lazy<IExcelAddInInstallerService>(() => excelAddInInstallerService);
            _translatorLazy = new Lazy<IExcelExpressionTranslator>(() => translator);
            _excelFileFactory = excelFileFactory ?? throw new ArgumentNullException(nameof(excelFileFactory));
            _excelProcessInitializer = excelProcessInitializer ?? throw new ArgumentNullException(nameof(excelProcessInitializer));
            _userInteractionService = userInteractionService ?? throw new ArgumentNullException(nameof(userInteractionService));
            _designTimePropertySettingsGetter = new Lazy<IDesignTimePropertySettingsGetter>(() => designTimePropertySettingsGetter);
            // The serializer is not injectable; both constructors create a JsonWrapper.
            _jsonSerializer = new JsonWrapper();
        }

        /// <summary>
        /// Returns an empty sequence when the context lacks workbook options or a needed expression
        /// selection, and a single label-only entry when the workbook cannot be opened; otherwise
        /// it returns the provider's results, grouped and filtered when targetType is set.
        /// </summary>
        public override IEnumerable<AutoCompleteOption> GetOptions(Type autocompleteType, Dictionary<string, object> context, Type targetType, string memberName, params object[] memberNameArguments)
        {
            if (autocompleteType == null)
            {
                throw new ArgumentNullException(nameof(autocompleteType));
            }

            if (!IsTypeSupported(autocompleteType))
            {
                throw new NotSupportedException($"Autocomplete type {autocompleteType} is not supported");
            }

            SimpleWorkbookFileOptions options = null;
            try
            {
                // Both a false result and ContextNotSupportedException map to no options, so an
                // unusable context never surfaces as an error in the designer.
                if (!ExcelOptionsHelpers.ExtractWorkbookOptions(context, out options, out bool _))
                    return Enumerable.Empty<AutoCompleteOption>(); // Need the general options
            }
            catch (Helpers.ContextNotSupportedException)
            {
                return Enumerable.Empty<AutoCompleteOption>();
            }

            // Depth defaults to unlimited; a MaxDepth entry must be a boxed int, or the cast below
            // throws InvalidCastException.
            int maxDepth = int.MaxValue;
            if (context.TryGetValue(ContextKeys.MaxDepth, out var maxDepthValue))
            {
                maxDepth = (int)maxDepthValue;
            }

            // Stays null for workbook handle types, which need no selection.
            UiPathExpression expressionSelection = null;

            // for these types we need to extract the expression selection
            if (typeof(ICurrentRowQuickHandle).IsAssignableFrom(autocompleteType) ||
                autocompleteType == typeof(ExcelColumnHeaderNamesDummyType) ||
                autocompleteType == typeof(ExcelPivotTableFilterColumnDummyType))
            {
                if (!ExcelOptionsHelpers.ExtractExpressionSelection(context, out expressionSelection))
                    return Enumerable.Empty<AutoCompleteOption>();
            }

            // Connect according to options chosen in the design
            options.ConnectionType =
                ExcelAutoCompleteOptionsHelper.ConvertToWorkbookConnectionType(
                                _designTimePropertySettingsGetter.Value.GetPreviewTypeOption());
            // Connection type and start options always come from the design-time project settings,
            // replacing whatever the context supplied.
            options.ExcelStartOptions = _designTimePropertySettingsGetter.Value.GetExcelStartOptionsAtDesignTime();
            // The using declaration disposes the workbook at method exit, which is why both return
            // paths call ToArray: it forces a lazily computed provider sequence to run while the
            // workbook is still open.
            using var excelWorkbook = _excelFileFactory.Create(options, _excelProcessInitializer);

            IEnumerable<ExcelAutoCompleteOption> returnOptions;
            // This placeholder option carries only a message label and no expression, so nothing
            // gets inserted if it is picked.
            if (excelWorkbook.FileIsNotOpen)
            {
                returnOptions = new[]
                {
                    new ExcelAutoCompleteOption
                    {
                        Label = UiPath_Excel_Activities_Design.ExcelAutoComplete_CouldNotConnectToExcelInstance,
                    }
                };
            }
            else
            {
                // Order matters: FirstOrDefault takes the first provider that claims the type and
                // context, so a more specific provider must come before a broader one.
                var providers = new BaseOptionsProvider[]
                {
                    new ColumnNameOptionsProvider(_translatorLazy.Value),
                    new RowLevelOptionsProvider(_translatorLazy.Value),
                    new SheetNameOptionsProvider(_translatorLazy.Value),
                    new PivotTableFilterColumnOptionsProvider(_translatorLazy.Value)
                };

                // For example, a plain IWorkbookQuickHandle property that none of the four
                // providers claim falls through to the document-level provider.
                var optionsProvider = providers.FirstOrDefault(op => op.ShouldApply(autocompleteType, context)) ??
                                      new DocumentLevelOptionsProvider(_translatorLazy.Value);

                returnOptions = optionsProvider.ComputeOptions(excelWorkbook, expressionSelection, context,
                    maxDepth, memberName, memberNameArguments);
            }

            // Without a target type there is nothing to check compatibility against, so results
            // pass through ungrouped; the single placeholder also skips grouping.
            if (targetType == null || excelWorkbook.FileIsNotOpen)
                return returnOptions.ToArray();

            // Blank-label options are dropped before grouping, so they never appear in the
            // designer list.
            return GroupByKeys(returnOptions.Where(o => !string.IsNullOrWhiteSpace(o.Label)).ToArray(), targetType)
                .ToArray();
        }

        /// <summary>
        /// Lazy iterator that mutates each option in place: it drops incompatible DefaultChildren
        /// and clears the Expression of an incompatible option. Such an option can still act as a
        /// container but cannot be inserted. GroupByKeys enumerates this twice, and the second pass
        /// gives the same result because the checks use RefType and ExpressionType, not Expression.
        /// </summary>
        private static IEnumerable<ExcelAutoCompleteOption> SanitizeForIncompatibleType(
            IEnumerable<ExcelAutoCompleteOption> items, Type targetType)
        {
            foreach (var item in items)
            {
                item.DefaultChildren =
                    item.DefaultChildren?.Where(c => IsCompatibleWithTargetType((ExcelAutoCompleteOption)c, targetType)).ToList();

                if (!IsCompatibleWithTargetType(item, targetType))
                    item.Expression = null;

                yield return item;
            }
        }

        /// <summary>
        /// Strips the group prefix and any leading dots, e.g. GroupKey "Sheet1" and Label
        /// "Sheet1.A1" become "A1"; labels that do not start with the key are left unchanged.
        /// </summary>
        private static void RemoveGroupKeyFromLabel(ExcelAutoCompleteOption child)
        {
            child.Label = child.Label.StartsWith(child.GroupKey)
                ? child.Label.Remove(0, child.GroupKey.Length).TrimStart('.')
                : child.Label;
        }

        /// <summary>
        /// Ensures a group's Children is a mutable List, copying any existing sequence once and
        /// storing it back so later Add calls persist on the group.
        /// </summary>
        private static List<AutoCompleteOption> GetGroupChildren(ExcelAutoCompleteOption group)
        {
            if (!(group.Children is List<AutoCompleteOption> groupChildren))
            {
                groupChildren = new List<AutoCompleteOption>();
                if (group.Children?.Any() == true)
                    groupChildren.AddRange(group.Children);

                group.Children = groupChildren;
            }

            return groupChildren;
        }

        /// <summary>
        /// Groups are keyed by GroupKey, so ToDictionary throws ArgumentException if two group
        /// options share a key. Non-group options attach to their group when the key matches and
        /// otherwise stay top-level. Default children are then merged in.
        /// </summary>
        private static IEnumerable<ExcelAutoCompleteOption> GroupByKeys(ExcelAutoCompleteOption[] items, Type targetType)
        {
            var topLevelChildren = new List<ExcelAutoCompleteOption>();
            var sanitizedForTypeItems = SanitizeForIncompatibleType(items, targetType);
            var groups = sanitizedForTypeItems.Where(i => i.IsGroupOption).ToDictionary(ks => ks.GroupKey);
            // A non-group option survives if it fits the target type, or if it has children and
            // may still lead to compatible entries.
            var children = sanitizedForTypeItems.Where(i => !i.IsGroupOption && (IsCompatibleWithTargetType(i, targetType) || i.Children?.Any() == true));
            foreach (var child in children)
            {
                if (child.GroupKey != null &&
                    groups.TryGetValue(child.GroupKey, out ExcelAutoCompleteOption parent))
                {
                    // Only ITableRef options keep their full label under the group; for every
                    // other reference type the redundant group prefix is removed.
                    if (HasSheetSelectorInExpression(child))
                        RemoveGroupKeyFromLabel(child);

                    GetGroupChildren(parent).Add(child);
                }
                else
                {
                    topLevelChildren.Add(child);
                }
            }

            // Default children are merged after the regular children are attached, so Union places
            // them after the grouped entries.
            var allGroups = groups.Values.ToList();
            AddDefaultOptionsAsChildren(allGroups);
            AddDefaultOptionsAsChildren(topLevelChildren);

            // Groups left with neither an insertable expression nor any children are hidden, and
            // top-level options follow the groups.
            return allGroups.Where(v => v.Expression != null || v.Children?.Any() == true).Union(topLevelChildren);
        }

        /// <summary>
        /// Appends each item's DefaultChildren to its Children, or uses them as Children when none
        /// exist; items without default children are untouched.
        /// </summary>
        private static void AddDefaultOptionsAsChildren(List<ExcelAutoCompleteOption> groupItems)
        {
            foreach (var group in groupItems)
            {
                if (group.DefaultChildren?.Any() == true)
                {
                    if (group.Children != null)
                        group.Children = group.Children.Union(group.DefaultChildren);
                    else
                        group.Children = group.DefaultChildren;
                }
            }
        }

        /// <summary>
        /// True for every RefType other than ITableRef, including a null RefType.
        /// </summary>
        private static bool HasSheetSelectorInExpression(ExcelAutoCompleteOption option)
        {
            return option.RefType != typeof(ITableRef);
        }

        /// <summary>
        /// For cell- or range-reference targets other than ExcelValue, compatibility depends only
        /// on the option's RefType: null is accepted, and otherwise the target must be assignable
        /// from it. All other targets defer to the shared type-compatibility rules using the
        /// option's ExpressionType.
        /// </summary>
        private static bool IsCompatibleWithTargetType(ExcelAutoCompleteOption autoCompleteOption, Type targetType)
        {
            if (targetType != typeof(ExcelValue) &&
                (typeof(IReadCellRef).IsAssignableFrom(targetType) || typeof(IReadRangeRef).IsAssignableFrom(targetType)))
            {
                return autoCompleteOption.RefType == null ||
                       targetType.IsAssignableFrom(autoCompleteOption.RefType);
            }

            return ExcelTypesCompatibilityRules.AreTypesCompatible(targetType, autoCompleteOption.ExpressionType);
        }

        /// <summary>
        /// Provides options which are used by "refresh all pivot tables" activity button to update a selection of pivot tables.
        /// </summary>
        public override IEnumerable<AutoCompleteOption> GetQuickOptions(Type autocompleteType, Dictionary<string, object> context, Type targetType)
        {
            // Unlike GetOptions, this path never opens a workbook; it builds a short list of fixed
            // entries from the context and target type.
            if (autocompleteType == null)
            {
                throw new ArgumentNullException(nameof(autocompleteType));
            }

            if (!IsTypeSupported(autocompleteType))
            {
                throw new NotSupportedException($"Autocomplete type {autocompleteType} is not supported");
            }

            var options = new List<AutoCompleteOption>();

            // Sheet-name-only properties get no quick options at all, not even the hosted tool.
            if(ExcelAutoCompleteOptionsHelper.IsSheetNamesOnlyProperty(context)){ 
                return options;
            }

            // Both conditions are required: the target must accept a pivot table reference and the
            // context must mark the refresh-all-pivot-tables property.
            if (ExcelTypesCompatibilityRules.AreTypesCompatible(targetType, typeof(IPivotTableRef)) &&
                ExcelAutoCompleteOptionsHelper.IsRefreshAllPivotTablesProperty(context))
            {
                options.Add(new ExcelAutoCompleteOption
                {
                    Label = UiPath_Excel_Activities_Design.ExcelAutoCompleteOption_RefreshAllPivotTables,
                    ExpressionType = typeof(RangeValue),
                    RefType = typeof(IPivotTableRef),
                    Expression = nameof(IWorkbookQuickHandle.AllPivotTables),
                    IconBrushUri = ExcelIconsMapper.GetUriForIcon("ExcelTableIcon"),
                });
            }

            var hostedToolOption =
                _hostedToolOptionFactoryLazy
                    .Value
                    .CreateUserInputToolFor(targetType, autocompleteType, context);
            // A non-null hosted tool is still left out for the pivot filter column property.
            if (hostedToolOption != null &&
                !ExcelAutoCompleteOptionsHelper.IsFilterPivotTableColumnNameProperty(context))
            {
                options.Add(hostedToolOption);
            }

            return options;
        }

        /// <summary>
        /// Four accepted kinds: anything implementing IWorkbookQuickHandle or
        /// ICurrentRowQuickHandle, plus the two marker types declared below.
        /// </summary>
        public override bool IsTypeSupported(Type autocompleteType)
        {
            return
                typeof(IWorkbookQuickHandle).IsAssignableFrom(autocompleteType) ||
                typeof(ICurrentRowQuickHandle).IsAssignableFrom(autocompleteType) ||
                autocompleteType == typeof(ExcelColumnHeaderNamesDummyType) ||
                autocompleteType == typeof(ExcelPivotTableFilterColumnDummyType);
        }

        public override bool HasExpressionToolForType(Type autocompleteType)
        {
            return IsTypeSupported(autocompleteType);
        }

        /// <summary>
        /// Checks run in order: sheet-name-only and pivot-filter-column properties never get a
        /// tool, then current-row handles are decided by PropertyType alone, and every other type
        /// needs support plus Excel compatibility.
        /// </summary>
        public override bool HasExpressionToolForType(Type autocompleteType, Dictionary<string, object> context)
        {
            if (ExcelAutoCompleteOptionsHelper.IsSheetNamesOnlyProperty(context) ||
                ExcelAutoCompleteOptionsHelper.IsFilterPivotTableColumnNameProperty(context))
            {
                return false;
            }
            // For ICurrentRowQuickHandle types (InteractiveLookup), if the PropertyType is not compatible with Excel
            // we return HasExpressionTool = true so the InteractiveLookup quick option is shown.
            if (typeof(ICurrentRowQuickHandle).IsAssignableFrom(autocompleteType) &&
                context.ContainsKey(PropertyType))
            {
                // If the value is not a Type, propType is null, IsAssignableFrom returns false and
                // the method returns true.
                var propType = context[PropertyType] as Type;
                if (typeof(IReadRangeRef).IsAssignableFrom(propType))
                {
                    return false;
                }
                return true;
            }

            var hasExpressionTool = IsTypeSupported(autocompleteType);

            // A missing PropertyType counts as compatible, while a present value that is not a
            // Type counts as incompatible.
            var isCompatible = context.ContainsKey(PropertyType) 
                ? context[PropertyType] is Type targetType && ExcelTypesCompatibilityRules.IsTypeCompatibleWithExcel(targetType) 
                : true;

            return hasExpressionTool && isCompatible;
        }

        public override bool HasStudioSupport()
        {
            return true;
        }
    }

    #region DummyTypes
    /// <summary>
    /// Dummy class which is used in order to provide autocomplete options for ColumnHeader property.
    /// </summary>
    internal class ExcelColumnHeaderNamesDummyType
    {
    }

    /// <summary>
    /// Dummy class which is used in order to provide autocomplete options for the pivot table filter column property.
    /// </summary>
    internal class ExcelPivotTableFilterColumnDummyType
    {
    }
    #endregion
}
