/*
 * Maps each kind of user input to a config that says which fields a hosted Excel input form shows
 * (sheet, address, name, index), their placeholder and label texts, and three delegates. InitFunc
 * copies an ExcelNamedItem into the view model as ModelItems, ValidationFunc returns an error
 * message or null, and ExpressionFunc passes the view model's values to an IExcelExpressionBuilder
 * and returns the built text. The shared helpers CreateModelItem and BuildExpression carry each
 * field between named item, ModelItem and builder. Both helpers prefer an expression over a
 * literal value. Entries are single static instances shared by every lookup in ConfigMap.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using Resources = UiPath.Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design;

namespace UiPath.Excel.Activities.Design.Business.HostedTools
{
    /// <summary>
    /// Instances are created only inside ConfigMap. ExpressionFunc and ValidationFunc have private
    /// setters, so outside code can read them but not replace them, while the flags, texts and
    /// InitFunc stay settable.
    /// </summary>
    internal class UserInputConfig
    {
        /// <summary>
        /// Flags default to false, so an entry shows only the fields it sets to true; for example,
        /// Table shows just the name field.
        /// </summary>
        public bool ShowSheet { get; set; }
        public bool ShowAddress { get; set; }
        public bool ShowName { get; set; }
        public bool ShowIndex { get; set; }
        /// <summary>
        /// Entries leave unset the texts of fields they hide, and those texts stay null.
        /// </summary>
        public string SheetPlaceholder { get; set; }
        public string AddressPlaceholder { get; set; }
        public string NamePlaceholder { get; set; }
        public string IndexPlaceholder { get; set; }
        public string SheetLabel { get; set; }
        public string AddressLabel { get; set; }
        public string NameLabel { get; set; }
        public string IndexLabel { get; set; }
        /// <summary>
        /// Each entry pairs its key with a distinct named item kind, for example
        /// CurrentRowColumnName with Column.
        /// </summary>
        public ExcelNamedItemType NamedItemType { get; set; }
        /// <summary>
        /// Each function adds its parts to the builder it is given and ends with BuildAndReset,
        /// which returns the text.
        /// </summary>
        public Func<IExcelExpressionBuilder, UserInputViewModel, string> ExpressionFunc { get; private set; }
        /// <summary>
        /// A null result means the input passed. Entries chain checks with ??, so only the first
        /// failing check is reported, and sheet is checked before address or name.
        /// </summary>
        public Func<UserInputViewModel, string> ValidationFunc { get; private set; }
        /// <summary>
        /// Only the fields the entry shows are filled; the others on the view model are left as
        /// they were.
        /// </summary>
        public Action<UserInputViewModel, ExcelNamedItem> InitFunc { get; set; }

        /// <summary>
        /// Twelve entries, one per input kind. Reading an unlisted key with the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<UserInputType, UserInputConfig> ConfigMap = new Dictionary<UserInputType, UserInputConfig>
        {
            {
                UserInputType.Sheet, new UserInputConfig
                {
                    ShowSheet = true,
                    SheetPlaceholder = Resources.SheetPlaceholder,
                    SheetLabel = Resources.SheetLabel,
                    ExpressionFunc = (b, vm) =>
                    {
                        // Sheet input resolves through SheetRoot, while address and name inputs
                        // resolve through StringRoot.
                        BuildExpression(vm.SheetRoot, b.Sheet, vm.Sheet);

                        return b.BuildAndReset();
                    },
                    ValidationFunc = (vm) => vm.ValidateSheetNotEmpty(),
                    NamedItemType = ExcelNamedItemType.Sheet,
                    InitFunc = (vm, ni) => { vm.Sheet = CreateModelItem(vm.SheetRoot, ni, i => i.Sheet, i => i.SheetExpr); }
                }
            },
            {
                UserInputType.Cell, new UserInputConfig
                {
                    ShowSheet = true,
                    ShowAddress = true,
                    SheetPlaceholder = Resources.SheetPlaceholder,
                    AddressPlaceholder = Resources.AddressPlaceholder_CellConfig,
                    SheetLabel = Resources.SheetLabel,
                    AddressLabel = Resources.AddressLabel_CellConfig,
                    ExpressionFunc = (b, vm) =>
                    {
                        // The sheet part is added before the cell part, and both stay in the
                        // builder until BuildAndReset reads them.
                        BuildExpression(vm.SheetRoot, b.Sheet, vm.Sheet);
                        BuildExpression(vm.StringRoot, b.Cell, vm.Address);

                        return b.BuildAndReset();
                    },
                    ValidationFunc = (vm) => vm.ValidateSheetNotEmpty() ?? vm.ValidateAddressNotEmpty(),
                    NamedItemType = ExcelNamedItemType.Cell,
                    InitFunc = (vm, ni) =>
                    {
                        // Each field is filled on its own, so a named item with a sheet expression
                        // and a literal address yields one expression item and one value item.
                        vm.Sheet = CreateModelItem(vm.SheetRoot, ni, i => i.Sheet, i => i.SheetExpr);
                        vm.Address = CreateModelItem(vm.StringRoot, ni, i => i.Address, i => i.AddressExpr);
                    }
                }
            },
            {
                UserInputType.Range, new UserInputConfig
                {
                    ShowSheet = true,
                    ShowAddress = true,
                    SheetPlaceholder = Resources.SheetPlaceholder,
                    AddressPlaceholder = Resources.AddressPlaceholder_RangeConfig,
                    SheetLabel = Resources.SheetLabel,
                    AddressLabel = Resources.AddressLabel_RangeConfig,
                    ExpressionFunc = (b, vm) =>
                    {
                        BuildExpression(vm.SheetRoot, b.Sheet, vm.Sheet);
                        // Range differs from Cell only in calling b.Range and in its address
                        // texts.
                        BuildExpression(vm.StringRoot, b.Range, vm.Address);
                        
                        return b.BuildAndReset();
                    },
                    ValidationFunc = (vm) => vm.ValidateSheetNotEmpty() ?? vm.ValidateAddressNotEmpty(),
                    NamedItemType = ExcelNamedItemType.Range,
                    InitFunc = (vm, ni) =>
                    {
                        vm.Sheet = CreateModelItem(vm.SheetRoot, ni, i => i.Sheet, i => i.SheetExpr);
                        vm.Address = CreateModelItem(vm.StringRoot, ni, i => i.Address, i => i.AddressExpr);
                    }
                }
            },
            {
                UserInputType.Table, new UserInputConfig
                {
                    ShowName = true,
                    NamePlaceholder = Resources.NamePlaceholder_TableConfig,
                    NameLabel = Resources.NameLabel_TableConfig,
                    ExpressionFunc = (b, vm) => { BuildExpression(vm.StringRoot, b.Table, vm.Name); return b.BuildAndReset(); },
                    ValidationFunc = (vm) => vm.ValidateNameNotEmpty(),
                    NamedItemType = ExcelNamedItemType.Table,
                    InitFunc = (vm, ni) => { vm.Name = CreateModelItem(vm.StringRoot, ni, i => i.Name, i => i.NameExpr); }
                }
            },
            {
                UserInputType.PivotTable, new UserInputConfig
                {
                    ShowSheet = true,
                    ShowName = true,
                    SheetPlaceholder = Resources.SheetPlaceholder,
                    NamePlaceholder = Resources.NamePlaceholder_PivotTableConfig,
                    SheetLabel = Resources.SheetLabel,
                    NameLabel = Resources.NameLabel_PivotTableConfig,
                    ExpressionFunc = (b, vm) =>
                    {
                        // Pivot tables and charts take a sheet plus a name; the DynamicSheet
                        // variants add only the name part.
                        BuildExpression(vm.SheetRoot, b.Sheet, vm.Sheet);
                        BuildExpression(vm.StringRoot, b.PivotTable, vm.Name);
                        
                        return b.BuildAndReset();
                    },
                    ValidationFunc = (vm) => vm.ValidateSheetNotEmpty() ?? vm.ValidateNameNotEmpty(),
                    NamedItemType = ExcelNamedItemType.PivotTable,
                    InitFunc = (vm, ni) =>
                    {
                        vm.Sheet = CreateModelItem(vm.SheetRoot, ni, i => i.Sheet, i => i.SheetExpr);
                        vm.Name = CreateModelItem(vm.StringRoot, ni, i => i.Name, i => i.NameExpr);
                    }
                }
            },
            {
                UserInputType.CurrentRowColumnName, new UserInputConfig
                {
                    ShowName = true,
                    NamePlaceholder = Resources.NamePlaceholder_CurrentRowColumnConfig,
                    NameLabel = Resources.NameLabel_CurrentRowColumnConfig,
                    ExpressionFunc = (b, vm) =>
                    {
                        // The column name goes through b.Column, and the name field is the only
                        // input for this kind.
                        BuildExpression(vm.StringRoot, b.Column, vm.Name);

                        return b.BuildAndReset();
                        
                    },
                    ValidationFunc = (vm) => vm.ValidateNameNotEmpty(),
                    NamedItemType = ExcelNamedItemType.Column,
                    InitFunc = (vm, ni) => { vm.Name = CreateModelItem(vm.StringRoot, ni, i => i.Name, i => i.NameExpr); }
                }
            },
            {
                UserInputType.CurrentRowColumnIndex, new UserInputConfig
                {
                    ShowIndex = true,
                    IndexPlaceholder = Resources.IndexPlaceholder_CurrentRowColumnConfig,
                    IndexLabel = Resources.IndexLabel_CurrentRowColumnConfig,
                    ExpressionFunc = (b, vm) =>
                    {
                        // IndexValueOrExpr holds either a literal int or an expression text.
                        var v = vm.IndexValueOrExpr;
                        // An empty index cannot build anything, so this path throws
                        // ExcelException; ValidationFunc is the check that returns a message
                        // instead.
                        if (v.IsEmpty)
                        {
                            throw new ExcelException(Resources.ExcelIndexInputViewModel_IndexIsInvalid);
                        }

                        if (v.IsExpression)
                        {
                            // Expression text is passed as written, without the -1 shift applied
                            // to literals.
                            return b.ColumnByIndex(v.Expression).BuildAndReset();
                        }

                        // Literal indexes are entered one-based: typing 3 passes 2 to
                        // ColumnByIndex, undoing the +1 applied in InitFunc.
                        return b.ColumnByIndex(v.Value - 1).BuildAndReset();
                    },
                    ValidationFunc = (vm) => vm.ValidateColumnIndex(),
                    NamedItemType = ExcelNamedItemType.ColumnIndex,
                    InitFunc = (vm, ni) =>
                    { 
                        // The named item stores the index zero-based and the form shows it
                        // one-based: Index 2 shows as 3. An IndexExpr that is not null is used
                        // instead and is not shifted.
                        vm.Index = CreateModelItem(vm.IntRoot, ni, i => i.Index + 1, i => i.IndexExpr);
                    }
                }
            },
            {
                UserInputType.DynamicSheetCell, new UserInputConfig
                {
                    ShowSheet = false,
                    ShowAddress = true,
                    AddressPlaceholder = Resources.AddressPlaceholder_CellConfig,
                    AddressLabel = Resources.AddressLabel_CellConfig,
                    ExpressionFunc = (b, vm) => { BuildExpression(vm.StringRoot, b.Cell, vm.Address); return b.BuildAndReset(); },
                    ValidationFunc = (vm) => vm.ValidateAddressNotEmpty(),
                    NamedItemType = ExcelNamedItemType.DynamicSheetCell,
                    InitFunc = (vm, ni) => { vm.Address = CreateModelItem(vm.StringRoot, ni, i => i.Address, i => i.AddressExpr); }
                }
            },
            {
                UserInputType.DynamicSheetRange, new UserInputConfig
                {
                    ShowAddress = true,
                    AddressPlaceholder = Resources.AddressPlaceholder_RangeConfig,
                    AddressLabel = Resources.AddressLabel_RangeConfig,
                    ExpressionFunc = (b, vm) => { BuildExpression(vm.StringRoot, b.Range, vm.Address); return b.BuildAndReset(); },
                    ValidationFunc = (vm) => vm.ValidateAddressNotEmpty(),
                    NamedItemType = ExcelNamedItemType.DynamicSheetRange,
                    InitFunc = (vm, ni) => { vm.Address = CreateModelItem(vm.StringRoot, ni, i => i.Address, i => i.AddressExpr); }
                }
            },
            {
                UserInputType.DynamicSheetPivotTable, new UserInputConfig
                {
                    ShowName = true,
                    NamePlaceholder = Resources.NamePlaceholder_PivotTableConfig,
                    NameLabel = Resources.NameLabel_PivotTableConfig,
                    ExpressionFunc = (b, vm) => { BuildExpression(vm.StringRoot, b.PivotTable, vm.Name); return b.BuildAndReset(); },
                    ValidationFunc = (vm) => vm.ValidateNameNotEmpty(),
                    NamedItemType = ExcelNamedItemType.DynamicSheetPivotTable,
                    InitFunc = (vm, ni) => { vm.Name = CreateModelItem(vm.StringRoot, ni, i => i.Name, i => i.NameExpr); }
                }
            },
            {
                UserInputType.Chart, new UserInputConfig
                {
                    ShowSheet = true,
                    ShowName = true,
                    SheetPlaceholder = Resources.SheetPlaceholder,
                    NamePlaceholder = Resources.NamePlaceholder_ChartConfig,
                    SheetLabel = Resources.SheetLabel,
                    NameLabel = Resources.NameLabel_ChartConfig,
                    ExpressionFunc = (b, vm) =>
                    {
                        // Chart mirrors PivotTable, calling b.Chart for the name part.
                        BuildExpression(vm.SheetRoot, b.Sheet, vm.Sheet);
                        BuildExpression(vm.StringRoot, b.Chart, vm.Name);

                        return b.BuildAndReset();
                    },
                    ValidationFunc = (vm) => vm.ValidateSheetNotEmpty() ?? vm.ValidateNameNotEmpty(),
                    NamedItemType = ExcelNamedItemType.Chart,
                    InitFunc = (vm, ni) =>
                    {
                        vm.Sheet = CreateModelItem(vm.SheetRoot, ni, i => i.Sheet, i => i.SheetExpr);
                        vm.Name = CreateModelItem(vm.StringRoot, ni, i => i.Name, i => i.NameExpr);
                    }
                }
            },
            {
                UserInputType.DynamicSheetChart, new UserInputConfig
                {
                    ShowName = true,
                    NamePlaceholder = Resources.NamePlaceholder_ChartConfig,
                    NameLabel = Resources.NameLabel_ChartConfig,
                    ExpressionFunc = (b, vm) => { BuildExpression(vm.StringRoot, b.Chart, vm.Name); return b.BuildAndReset(); },
                    ValidationFunc = (vm) => vm.ValidateNameNotEmpty(),
                    NamedItemType = ExcelNamedItemType.DynamicSheetChart,
                    InitFunc = (vm, ni) => { vm.Name = CreateModelItem(vm.StringRoot, ni, i => i.Name, i => i.NameExpr); }
                }
            },
        };

        /// <summary>
        /// Reads the value-or-expression held by the ModelItem and passes it to a builder member
        /// such as b.Sheet, as text plus a flag that says whether the text is an expression. The
        /// builder member's return value is ignored, so the calling ExpressionFunc relies on b
        /// keeping the part until BuildAndReset.
        /// </summary>
        private static void BuildExpression<T>(UserInputModelItemActivity<T> modelItemActivity, Func<string, bool, IExcelExpressionBuilder> builderMethod, ModelItem valueModelItem)
        {
            var val = modelItemActivity.GetValueOrExpression(valueModelItem);
            // A literal becomes text through ToString. A null literal passes null with the flag
            // false.
            builderMethod(val.IsExpression ? val.Expression : val.Value?.ToString(), val.IsExpression);
        }

        /// <summary>
        /// Builds the ModelItem for one field of a named item, choosing between the field's
        /// expression and its literal value.
        /// </summary>
        private static ModelItem CreateModelItem<T>(UserInputModelItemActivity<T> modelItemActivity, ExcelNamedItem namedItem,
            Func<ExcelNamedItem, T> valueAccessor, Func<ExcelNamedItem, string> exprAcessor)
        {
            // Any non-null expression wins, even an empty string. exprAcessor is called twice,
            // once here and once when the item is built.
            if (exprAcessor(namedItem) != null)
            {
                return modelItemActivity.GetModelItemWithDefaultExpression(exprAcessor(namedItem));
            }

            // With no expression, the literal from valueAccessor is used, which may be null or the
            // default of T.
            return modelItemActivity.GetModelItemWithDefaultValue(valueAccessor(namedItem));
        }
    }
}
