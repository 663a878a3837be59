/*
 * View model for the custom Excel reference builder shown in autocomplete. Its constructor reads
 * the selected expression and the edited model property from the context, creates empty sheet,
 * address, name and index model items, picks the input kinds that fit the target and autocomplete
 * types, and checks the first. Checking an option copies visibility flags, placeholders and labels
 * from UserInputConfig.ConfigMap into bindable properties. Initialize can preselect an option from
 * an existing expression, and GetResult validates the fields for the current option and builds an
 * expression string from them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Activities.Presentation.Model;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Windows;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Services;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Business.HostedTools
{
    internal class UserInputViewModel : HostedExpressionTool, INotifyPropertyChanged
    {
        private readonly Type _targetType;
        private readonly Type _autocompleteType;
        /// <summary>
        /// Named item parsed from the selection expression in the context; when it is an
        /// ExcelFiller, the current-row column-name option is withheld.
        /// </summary>
        private readonly ExcelNamedItem _parentItem;
        private readonly IExcelExpressionTranslator _expressionTranslator;
        /// <summary>
        /// Defers creating the view until Content is first read; the same instance is returned on
        /// every later read.
        /// </summary>
        private readonly Lazy<object> _uiObjectFactory;

        private bool _showAddress;
        private bool _showSheet;
        private bool _showName;
        private bool _showIndex;
        private ModelItem _address;
        private ModelItem _name;
        private ModelItem _sheet;
        private ModelItem _index;
        private string _sheetPlaceholder;
        private string _addressPlaceholder;
        private string _namePlaceholder;
        private string _indexPlaceholder;
        private string _sheetLabel;
        private string _addressLabel;
        private string _nameLabel;
        private string _indexLabel;

        /// <summary>
        /// Every setter here raises PropertyChanged even when the value is unchanged, so the bound
        /// control refreshes after each ChangeInputConfiguration.
        /// </summary>
        public bool ShowAddress { get { return _showAddress; } set { _showAddress = value; OnPropertyChanged(nameof(ShowAddress)); } }
        public bool ShowSheet { get { return _showSheet; } set { _showSheet = value; OnPropertyChanged(nameof(ShowSheet)); } }
        public bool ShowName { get { return _showName; } set { _showName = value; OnPropertyChanged(nameof(ShowName)); } }
        public bool ShowIndex { get { return _showIndex; } set { _showIndex = value; OnPropertyChanged(nameof(ShowIndex)); } }

        /// <summary>
        /// Field contents, created empty by the root activities in the constructor; they stay null
        /// when the context lacks ModelPropertyKey.
        /// </summary>
        public ModelItem Address { get { return _address; } set { _address = value; OnPropertyChanged(nameof(Address)); } }
        public ModelItem Name { get { return _name; } set { _name = value; OnPropertyChanged(nameof(Name)); } }
        public ModelItem Sheet { get { return _sheet; } set { _sheet = value; OnPropertyChanged(nameof(Sheet)); } }
        public ModelItem Index { get { return _index; } set { _index = value; OnPropertyChanged(nameof(Index)); } }

        public string SheetPlaceholder { get { return _sheetPlaceholder; } set { _sheetPlaceholder = value; OnPropertyChanged(nameof(SheetPlaceholder)); } }
        public string AddressPlaceholder { get { return _addressPlaceholder; } set { _addressPlaceholder = value; OnPropertyChanged(nameof(AddressPlaceholder)); } }
        public string NamePlaceholder { get { return _namePlaceholder; } set { _namePlaceholder = value; OnPropertyChanged(nameof(NamePlaceholder)); } }
        public string IndexPlaceholder { get { return _indexPlaceholder; } set { _indexPlaceholder = value; OnPropertyChanged(nameof(IndexPlaceholder)); } }

        public string SheetLabel { get { return _sheetLabel; } set { _sheetLabel = value; OnPropertyChanged(nameof(SheetLabel)); } }
        public string AddressLabel { get { return _addressLabel; } set { _addressLabel = value; OnPropertyChanged(nameof(AddressLabel)); } }
        public string NameLabel { get { return _nameLabel; } set { _nameLabel = value; OnPropertyChanged(nameof(NameLabel)); } }
        public string IndexLabel { get { return _indexLabel; } set { _indexLabel = value; OnPropertyChanged(nameof(IndexLabel)); } }

        public UserInputOption CurrentOption { get; private set; }

        /// <summary>
        /// Root activities built over the edited property's parent item; they create the empty
        /// field items and read them back as a literal value or an expression.
        /// </summary>
        public SheetModelItemActivity SheetRoot { get; private set; }
        public StringModelItemActivity StringRoot { get; private set; }
        public IntModelItemActivity IntRoot { get; private set; }

        /// <summary>
        /// These require the root activities, which exist only when the constructor found
        /// ModelPropertyKey in the context.
        /// </summary>
        public ValueOrExpression<string> SheetValueOrExpr => SheetRoot.GetValueOrExpression(Sheet);
        public ValueOrExpression<string> AddressValueOrExpr => StringRoot.GetValueOrExpression(Address);
        public ValueOrExpression<string> NameValueOrExpr => StringRoot.GetValueOrExpression(Name);
        public ValueOrExpression<int> IndexValueOrExpr => IntRoot.GetValueOrExpression(Index);

        /// <summary>
        /// Uses a new UserInputControl as the view; the other constructor accepts any factory, so a
        /// different view object can be supplied.
        /// </summary>
        public UserInputViewModel(Type targetType, Type autocompleteType, IExcelExpressionTranslator expressionTranslator, Dictionary<string, object> context)
            : this(() => new UserInputControl(), targetType, autocompleteType, expressionTranslator, context)
        {
        }

        public ObservableCollection<UserInputOption> Options { get; } = new ObservableCollection<UserInputOption>();

        public UserInputViewModel(Func<object> uiObjectFactory, Type targetType, Type autocompleteType, IExcelExpressionTranslator expressionTranslator, Dictionary<string, object> context)
        {
            _targetType = targetType;
            _autocompleteType = autocompleteType;
            _expressionTranslator = expressionTranslator;
            _uiObjectFactory = new Lazy<object>(uiObjectFactory);

            // A missing or non-UiPathExpression value, or a parse that returns null, leaves
            // _parentItem null, which no option check rejects.
            if (context != null && context.TryGetValue(AutoCompleteService.ContextKeys.SelectionExpression, out var expr) && expr is UiPathExpression uExpr)
            {
                var parent = _expressionTranslator.FromExpression(uExpr, true);
                if (parent != null)
                {
                    _parentItem = parent;
                }
            }

            // Without the edited property there is nothing to build fields on: roots, fields and
            // Options stay unset or empty, and the factory then offers no entry.
            if (context is null || !context.ContainsKey("ModelPropertyKey"))
                return;

            // The cast assumes the value under ModelPropertyKey is a ModelProperty; its Parent,
            // the item that owns the property, anchors the three root activities.
            var modelItem = ((ModelProperty)context["ModelPropertyKey"]).Parent;

            SheetRoot = new SheetModelItemActivity(modelItem, _expressionTranslator.ExpressionLanguage);
            StringRoot = new StringModelItemActivity(modelItem, _expressionTranslator.ExpressionLanguage);
            IntRoot = new IntModelItemActivity(modelItem, _expressionTranslator.ExpressionLanguage);

            Sheet = SheetRoot.GetNewEmptyModelItem();
            Address = StringRoot.GetNewEmptyModelItem();
            Name = StringRoot.GetNewEmptyModelItem();
            Index = IntRoot.GetNewEmptyModelItem();

            // Fields must exist before an option is checked; whichever option SetAvailableOptions
            // added first becomes the default, so the order there decides it.
            SetAvailableOptions();
            if (Options.Any())
            {
                OnOptionChecked(Options.First());
            }
        }

        /// <summary>
        /// Preselects the option matching an existing expression. The TokenizedExpression entry is
        /// parsed to a named item, the ConfigMap entry whose NamedItemType equals its type picks
        /// the option, and that config's InitFunc copies the item's parts into the fields. If any
        /// step finds nothing, or the option is not offered, the current state stays as it was.
        /// </summary>
        public override void Initialize(Dictionary<string, object> data)
        {
            if (data == null)
                return;

            if (data.TryGetValue("TokenizedExpression", out var uExpr))
            {
                var namedItem = _expressionTranslator.FromExpression(uExpr as UiPathExpression, true);
                if (namedItem == null)
                    return;

                var configs = UserInputConfig.ConfigMap.Where(conf => conf.Value.NamedItemType == namedItem.Type).ToList();

                if (!configs.Any())
                    return;

                // Only the first matching config is used; if several input types share a
                // NamedItemType, the order in which ConfigMap enumerates decides.
                var option = Options.FirstOrDefault(o => o.Type == configs[0].Key);

                if (option == null)
                    return;

                // The option is checked before InitFunc runs, so the layout already matches the
                // item's kind when its fields are filled.
                OnOptionChecked(option);

                configs[0].Value.InitFunc?.Invoke(this, namedItem);
            }
        }

        /// <summary>
        /// Returns exactly one key: Expression on success or ErrorMessage on failure. When the
        /// current option has no ConfigMap entry, validation passes with a null expression string,
        /// so Expression maps to null.
        /// </summary>
        public override Dictionary<string, object> GetResult()
        {
            var result = new Dictionary<string, object>();
            if (ValidateAndBuildExpressionString(out string expressionString, out string errorString))
            {
                result.Add("Expression", expressionString);
            }
            else
            {
                result.Add("ErrorMessage", errorString);
            }
            return result;
        }

        public override string Title { get { return UiPath_Excel_Activities_Design.ExcelAutoCompleteOption_CustomInput; } }
        public override string IconBrushUri { get; set; }
        /// <summary>
        /// The lazily created view is returned on every read and given this view model as
        /// DataContext when it is a FrameworkElement, which is how UserInputControl picks it up.
        /// </summary>
        public override object Content
        {
            get
            {
                var ret = _uiObjectFactory.Value;
                if (ret is FrameworkElement elem)
                {
                    elem.DataContext = this;
                }
                return ret;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Null is ignored and the previous choice remains. Otherwise every option's IsSelected is
        /// cleared, the target becomes CurrentOption and is marked selected, and the layout
        /// switches to its type.
        /// </summary>
        internal void OnOptionChecked(UserInputOption targetOption)
        {
            if (targetOption == null)
            {
                return;
            }

            foreach (UserInputOption opt in Options)
            {
                opt.IsSelected = false;
            }

            CurrentOption = targetOption;
            CurrentOption.IsSelected = true;

            ChangeInputConfiguration(targetOption.Type);
        }

        /// <summary>
        /// Each validator returns a localized message when its field holds neither a value nor an
        /// expression, otherwise null, and null counts as valid in
        /// ValidateAndBuildExpressionString.
        /// </summary>
        internal string ValidateAddressNotEmpty()
        {
            if (AddressValueOrExpr.IsEmpty)
                return UiPath_Excel_Activities_Design.ExcelAddressInputViewModel_AddressIsEmpty;

            return null;
        }

        internal string ValidateSheetNotEmpty()
        {
            if (SheetValueOrExpr.IsEmpty)
                return UiPath_Excel_Activities_Design.ExcelAddressInputViewModel_SheetIsEmpty;

            return null;
        }

        internal string ValidateNameNotEmpty()
        {
            if (NameValueOrExpr.IsEmpty)
                return UiPath_Excel_Activities_Design.ExcelAddressInputViewModel_NameIsEmpty;

            return null;
        }

        /// <summary>
        /// An expression is accepted without a range check. A literal must lie between
        /// ExcelConstants.MinColumnIndex and XslxMaxColumnIndex inclusive. Any exception while
        /// reading Value is reported as an invalid index rather than thrown.
        /// </summary>
        internal string ValidateColumnIndex()
        {
            var indexOrExpr = IndexValueOrExpr;
            if (indexOrExpr.IsEmpty)
                return UiPath_Excel_Activities_Design.ExcelIndexInputViewModel_IndexIsInvalid;

            if (indexOrExpr.IsExpression)
                return null;

            try
            {
                if (indexOrExpr.Value < ExcelConstants.MinColumnIndex || indexOrExpr.Value > ExcelConstants.XslxMaxColumnIndex)
                    return UiPath_Excel_Activities_Design.ExcelIndexInputViewModel_IndexIsInvalid;
            }
            catch
            {
                return UiPath_Excel_Activities_Design.ExcelIndexInputViewModel_IndexIsInvalid;
            }

            return null;
        }

        /// <summary>
        /// Types missing from ConfigMap leave the previous layout in place; otherwise all four
        /// visibility flags, placeholders and labels are overwritten from the config.
        /// </summary>
        private void ChangeInputConfiguration(UserInputType userInputType)
        {
            if (!UserInputConfig.ConfigMap.ContainsKey(userInputType))
            {
                return;
            }

            UserInputConfig inputConfig = UserInputConfig.ConfigMap[userInputType];

            ShowSheet = inputConfig.ShowSheet;
            ShowAddress = inputConfig.ShowAddress;
            ShowName = inputConfig.ShowName;
            ShowIndex = inputConfig.ShowIndex;
            SheetPlaceholder = inputConfig.SheetPlaceholder;
            AddressPlaceholder = inputConfig.AddressPlaceholder;
            NamePlaceholder = inputConfig.NamePlaceholder;
            IndexPlaceholder = inputConfig.IndexPlaceholder;
            SheetLabel = inputConfig.SheetLabel;
            AddressLabel = inputConfig.AddressLabel;
            NameLabel = inputConfig.NameLabel;
            IndexLabel = inputConfig.IndexLabel;
        }

        /// <summary>
        /// Returns true whenever the autocomplete type implements ICurrentRowQuickHandle, even when
        /// nothing was added because the target is not compatible with ExcelValue;
        /// SetAvailableOptions then stops and Options stays empty. With an ExcelFiller parent, only
        /// the column-index option is added.
        /// </summary>
        private bool AddCurrentRowOptionsIfNeeded()
        {
            if (typeof(ICurrentRowQuickHandle).IsAssignableFrom(_autocompleteType))
            {
                if (ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(UiPath.Excel.ExcelValue)))
                {
                    if (_parentItem == null || _parentItem.Type != ExcelNamedItemType.ExcelFiller)
                    {
                        Options.Add(new UserInputOption()
                        {
                            Type = UserInputType.CurrentRowColumnName,
                            Label = UiPath_Excel_Activities_Design.ExcelAddressInputOption_Label_ColumnName
                        });
                    }
                    Options.Add(new UserInputOption()
                    {
                        Type = UserInputType.CurrentRowColumnIndex,
                        Label = UiPath_Excel_Activities_Design.ExcelAddressInputOption_Label_ColumnIndex,
                    });
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same pattern for ISheetRef autocomplete types: a true result ends option building even
        /// when no dynamic-sheet option fits, and a DataTable-compatible target gets both the pivot
        /// table and the range options.
        /// </summary>
        private bool AddDynamicSheetOptionsIfNeeded()
        {
            if (typeof(ISheetRef).IsAssignableFrom(_autocompleteType))
            {
                if (ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(UiPath.Excel.ExcelValue)))
                {
                    Options.Add(new UserInputOption()
                    {
                        Type = UserInputType.DynamicSheetCell,
                        Label = UiPath_Excel_Activities_Design.ExcelAddressInputOption_Label_Cell
                    });
                }
                if (ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(IPivotTableRef)) || ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(DataTable)))
                {
                    Options.Add(new UserInputOption()
                    {
                        Type = UserInputType.DynamicSheetPivotTable,
                        Label = UiPath_Excel_Activities_Design.ExcelAddressInputOption_Label_PivotTable
                    });
                }
                if (ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(IWellDefinedReadWriteRangeRef)) || ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(DataTable)))
                {
                    Options.Add(new UserInputOption()
                    {
                        Type = UserInputType.DynamicSheetRange,
                        Label = UiPath_Excel_Activities_Design.ExcelAddressInputOption_Label_Range
                    });
                }
                if (ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(IChartRef)))
                {
                    Options.Add(new UserInputOption()
                    {
                        Type = UserInputType.DynamicSheetChart,
                        Label = UiPath_Excel_Activities_Design.ExcelAddressInputOption_Label_Chart
                    });
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The column-header marker type gets no options. Otherwise options are appended in a fixed
        /// order that sets both the display order and the default. The checks are independent, so a
        /// DataTable-compatible target gets at least Table, PivotTable, Range and Sheet.
        /// </summary>
        private void SetAvailableOptions()
        {
            if (_autocompleteType == typeof(UiPath.Excel.Activities.Design.Services.ExcelColumnHeaderNamesDummyType))
            {
                return;
            }

            // Current-row and dynamic-sheet contexts replace the general list entirely instead of
            // adding to it.
            if (AddCurrentRowOptionsIfNeeded())
            {
                return;
            }

            if (AddDynamicSheetOptionsIfNeeded())
            {
                return;
            }

            if (ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(ITableRef)) || ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(DataTable)))
            {
                Options.Add(new UserInputOption()
                {
                    Type = UserInputType.Table,
                    Label = UiPath_Excel_Activities_Design.ExcelAddressInputOption_Label_Table
                });
            }

            if (ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(IPivotTableRef)) || ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(DataTable)))
            {
                Options.Add(new UserInputOption()
                {
                    Type = UserInputType.PivotTable,
                    Label = UiPath_Excel_Activities_Design.ExcelAddressInputOption_Label_PivotTable
                });
            }

            if (ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(IWellDefinedReadWriteRangeRef)) || ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(DataTable)))
            {
                Options.Add(new UserInputOption()
                {
                    Type = UserInputType.Range,
                    Label = UiPath_Excel_Activities_Design.ExcelAddressInputOption_Label_Range
                });
            }

            if (ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(UiPath.Excel.ExcelValue)))
            {
                Options.Add(new UserInputOption()
                {
                    Type = UserInputType.Cell,
                    Label = UiPath_Excel_Activities_Design.ExcelAddressInputOption_Label_Cell
                });
            }

            if (ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(ISheetRef)) || ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(DataTable)))
            {
                Options.Add(new UserInputOption()
                {
                    Type = UserInputType.Sheet,
                    Label = UiPath_Excel_Activities_Design.ExcelAddressInputOption_Label_Sheet
                });
            }

            if (ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(IChartRef)))
            {
                Options.Add(new UserInputOption()
                {
                    Type = UserInputType.Chart,
                    Label = UiPath_Excel_Activities_Design.ExcelAddressInputOption_Label_Chart
                });
            }
        }

        /// <summary>
        /// Fails only when no option is current or when the config's ValidationFunc returns a
        /// string. Its result is cast with as, so a non-string result counts as success, and the
        /// text then comes from the config's ExpressionFunc.
        /// </summary>
        private bool ValidateAndBuildExpressionString(out String expressionString, out String errorString)
        {
            expressionString = null;
            errorString = null;

            if (CurrentOption == null)
            {
                errorString = UiPath_Excel_Activities_Design.ExcelAddressInputOption_Error_NoOptionSelected;
                return false;
            }

            if (UserInputConfig.ConfigMap.ContainsKey(CurrentOption.Type))
            {
                UserInputConfig config = UserInputConfig.ConfigMap[CurrentOption.Type];
                errorString = config.ValidationFunc(this) as String;
                if (errorString != null)
                {
                    return false;
                }

                // A new builder is created on each call, matched to the expression language the
                // translator uses.
                IExcelExpressionBuilder builder = Services.ExcelBuilderFactory.Create(_expressionTranslator.ExpressionLanguage);
                expressionString = config.ExpressionFunc(builder, this);
            }
            return true;
        }
    }
}
