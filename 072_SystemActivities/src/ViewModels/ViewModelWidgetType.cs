/*
 * Widget type names as string constants, each equal to its own identifier, e.g. Dropdown is
 * "Dropdown". They are assigned to a widget's Type, as SolutionResourcesWidget does with
 * SolutionResource. Because each value comes from nameof, renaming a constant also changes its
 * string, and any stored metadata or comparison using the old text stops matching.
 */
namespace System.Activities.ViewModels
{
    public sealed class ViewModelWidgetType
    {
        /// <summary>
        /// Inside this class, DateTime, DateOnly, TimeSpan and Dictionary name these constants
        /// rather than the System types, so any code here that needs those types has to qualify
        /// them.
        /// </summary>
        public const string DateTime = nameof(DateTime);
        public const string DateOnly = nameof(DateOnly);
        public const string Dropdown = nameof(Dropdown);
        public const string Checkbox = nameof(Checkbox);
        public const string CheckboxGroup = nameof(CheckboxGroup);
        public const string Input = nameof(Input);
        public const string RadioGroup = nameof(RadioGroup);
        public const string Toggle = nameof(Toggle);
        public const string ConditionBuilder = nameof(ConditionBuilder);
        public const string TextComposer = nameof(TextComposer);
        public const string RichTextComposer = nameof(RichTextComposer);
        public const string TimeSpan = nameof(TimeSpan);
        public const string Date = nameof(Date);
        public const string Time = nameof(Time);
        public const string Text = nameof(Text);
        public const string Number = nameof(Number);
        public const string PlainNumber = nameof(PlainNumber);
        public const string Connection = nameof(Connection);
        public const string MultiSelect = nameof(MultiSelect);
        public const string Collection = nameof(Collection);
        public const string Dictionary = nameof(Dictionary);
        public const string NullableBoolean = nameof(NullableBoolean);
        public const string Browser = nameof(Browser);
        public const string Button = nameof(Button);
        /// <summary>
        /// Paired with DataMappingWidgetValueWrapper and the other mapping-style widgets only
        /// through the Type string; nothing here links the constant to a class.
        /// </summary>
        public const string OutputMapping = nameof(OutputMapping);
        public const string StringArray = nameof(StringArray);
        public const string AutoComplete = nameof(AutoComplete);
        public const string AutoCompleteForExpression = nameof(AutoCompleteForExpression);
        public const string Filter = nameof(Filter);
        public const string ActionButton = nameof(ActionButton);
        public const string Variable = nameof(Variable);
        public const string Image = nameof(Image);
        public const string AddActivityWidget = nameof(AddActivityWidget);
        public const string TextBlock = nameof(TextBlock);
        public const string RawStringArray = nameof(RawStringArray);
        public const string Icon = nameof(Icon);
        public const string Container = nameof(Container);
        public const string ContainerGroup = nameof(ContainerGroup);
        public const string TypePicker = nameof(TypePicker);
        public const string Target = nameof(Target);
        public const string Password = nameof(Password);
        public const string AppsExpression = nameof(AppsExpression);
        public const string Auto = nameof(Auto);
        public const string DataMapping = nameof(DataMapping);
        /// <summary>
        /// Used by the SolutionResourcesWidget constructor as its Type.
        /// </summary>
        public const string SolutionResource = nameof(SolutionResource);
        public const string PromptComposer = nameof(PromptComposer);
        public const string LocalResource = nameof(LocalResource);
        public const string CodeEditor = nameof(CodeEditor);

    }
}
