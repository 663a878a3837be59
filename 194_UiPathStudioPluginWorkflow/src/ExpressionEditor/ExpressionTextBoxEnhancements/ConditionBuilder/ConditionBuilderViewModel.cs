/*
 * Backs the condition builder window. The constructor reads the editor's current expression and
 * parses it into a group of conditions. It then keeps an IsValid flag in step with every edit, add
 * and remove on that group. On OK, the group is turned back into an expression string and written
 * to the edited property.
 */
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using strings = UiPath.Studio.Plugin.Workflow.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ConditionBuilder
{
    public class ConditionBuilderViewModel : BaseExpressionToolWindowViewModel
    {
        /// <summary>
        /// Turns expression text into a condition group and back. It also checks single conditions:
        /// a null expression marks a condition as not valid.
        /// </summary>
        private readonly IConditionParser _conditionParser;
        private readonly IExpressionEditorWrapper _editor;
        private readonly IConditionViewModelFactory _modelFactory;
        /// <summary>
        /// Set once by the parser in the constructor. It reports whether the starting expression
        /// could be read as conditions.
        /// </summary>
        private readonly bool _initialExpressionIsParsable;
        private bool _isValid = true;

        public bool InitialExpressionIsParsable => _initialExpressionIsParsable;

        /// <summary>
        /// Both the condition check here and the base validation rules must pass.
        /// </summary>
        public override bool IsValid =>
            _isValid && base.IsValid;

        public ConditionGroupViewModel Group { get; private set; }
        public Command<ConditionViewModel> RemoveCommand { get; private set; }
        public Command AddCommand { get; private set; }

        public ConditionBuilderViewModel(IExpressionEditorWrapper editor, IConditionViewModelFactory modelFactory, IConditionParser conditionParser, ICommandFactory factory)
        {
            _conditionParser = conditionParser;
            _modelFactory = modelFactory;
            _editor = editor;
            EditorTitle = strings.OpenInConditionBuilder;
            RemoveCommand = factory.CreateCommand<ConditionViewModel>(DeleteCondition);
            AddCommand = factory.CreateCommand(AddCondition);
            // If the editor has no readable value, parsing starts from an empty string rather than
            // null.
            if (!editor.TryGetValue(out string currentExpression))
            {
                currentExpression = string.Empty;
            }
            // The group can be null. In that case no change events are wired, so the validity flag
            // stays true.
            Group = conditionParser.TryParse(currentExpression, out _initialExpressionIsParsable);
            if (Group != null)
            {
                SetupGroupValidation(Group);
            }
        }

        /// <summary>
        /// Subscribes to both membership changes and property edits inside items. The extra check
        /// at the end sets the flag for the initial parse before any edit happens.
        /// </summary>
        private void SetupGroupValidation(ConditionGroupViewModel group)
        {
            group.Conditions.ItemPropertyChanged += Conditions_ItemPropertyChanged;
            group.Conditions.CollectionChanged += Conditions_CollectionChanged;
            CheckValidation();
        }

        private void Conditions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CheckValidation();
        }

        private void Conditions_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckValidation();
        }

        private void CheckValidation()
        {
            // If any condition cannot produce an expression, the flag goes false. An empty list
            // passes, since All is true on no items. The name IsValid is passed so the bound view
            // is notified.
            SetIfChanged(Group.Conditions.All(c => _conditionParser.GetExpression(c) != null), ref _isValid, "IsValid");

        }

        private void AddCondition()
        {
            Group.Conditions.Add(_modelFactory.Create());
        }

        private void DeleteCondition(ConditionViewModel obj)
        {
            // At least one condition always remains. With a single condition, remove does nothing.
            if (Group.Conditions.Count < 2)
            {
                return;
            }

            Group.Conditions.Remove(obj);

        }

        /// <summary>
        /// Always returns true, so the window closes. The base Validate step is not run here. If
        /// the editor has no underlying property, the built expression is discarded.
        /// </summary>
        public override bool OnConfirmed()
        {
            var valueCSBased = _conditionParser.GetExpression(Group);
            var property = _editor.GetUnderlyingProperty();
            if (property == null) return true;
            property.SetValueFromString(valueCSBased);
            return true;
        }
    }
}
