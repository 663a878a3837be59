/*
 * Code-behind for a button control that carries the same expression settings as dependency
 * properties and opens the expression editor dialog through a command. Each time the command runs,
 * the dialog is built from the current property values. On OK, the dialog's argument replaces
 * Expression; Cancel changes nothing. The control itself holds no other state, so everything it
 * shows comes from what its owner binds or sets on these properties.
 */
using System;
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Input;
using UiPath.Shared.Activities.Design.Controls.ExpressionEditor;
using UiPath.Shared.Activities.Design.Localization;

namespace UiPath.Shared.Activities.Design.Controls
{
    public sealed partial class ExpressionOpenButtonControl
    {
        public static readonly DependencyProperty OwnerActivityProperty =
            DependencyProperty.Register(nameof(OwnerActivity), typeof(ModelItem), typeof(ExpressionOpenButtonControl));
        public static readonly DependencyProperty ExpressionProperty =
            DependencyProperty.Register(nameof(Expression), typeof(ModelItem), typeof(ExpressionOpenButtonControl));
        public static readonly DependencyProperty ExpressionTypeProperty =
            DependencyProperty.Register(nameof(ExpressionType), typeof(Type), typeof(ExpressionOpenButtonControl));
        public static readonly DependencyProperty UseLocationExpressionProperty =
            DependencyProperty.Register(nameof(UseLocationExpression), typeof(bool), typeof(ExpressionOpenButtonControl));
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register(nameof(DisplayName), typeof(string), typeof(ExpressionOpenButtonControl));
        /// <summary>
        /// The hint defaults to the shared localized label text until one is supplied.
        /// </summary>
        public static readonly DependencyProperty HintTextProperty =
            DependencyProperty.Register(nameof(HintText), typeof(string), typeof(ExpressionOpenButtonControl),
                new PropertyMetadata(CoreSharedStrings.Instance.DefaultLabelText));
        public static readonly DependencyProperty IsPropertyEditorProperty =
            DependencyProperty.Register(nameof(IsPropertyEditor), typeof(bool), typeof(ExpressionOpenButtonControl));

        public ExpressionOpenButtonControl()
        {
            // The command is created before InitializeComponent because the get-only property
            // raises no change notice, so XAML bindings resolved during initialization must
            // already find it.
            OpenEditorCommand = new Command(OpenEditorDialog);
            InitializeComponent();
        }

        public ICommand OpenEditorCommand { get; }

        public ModelItem OwnerActivity
        {
            get { return (ModelItem)GetValue(OwnerActivityProperty); }
            set { SetValue(OwnerActivityProperty, value); }
        }

        public ModelItem Expression
        {
            get { return (ModelItem)GetValue(ExpressionProperty); }
            set { SetValue(ExpressionProperty, value); }
        }

        public Type ExpressionType
        {
            get { return (Type)GetValue(ExpressionTypeProperty); }
            set { SetValue(ExpressionTypeProperty, value); }
        }

        public bool UseLocationExpression
        {
            // Unlike IsPropertyEditor, these getters cast directly; the bool cast relies on the
            // registered default of false when the value is unset.
            get { return (bool)GetValue(UseLocationExpressionProperty); }
            set { SetValue(UseLocationExpressionProperty, value); }
        }

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        public string HintText
        {
            get { return (string)GetValue(HintTextProperty); }
            set { SetValue(HintTextProperty, value); }
        }

        public bool IsPropertyEditor
        {
            get { return GetValue(IsPropertyEditorProperty) is bool bValue && bValue; }
            set { SetValue(IsPropertyEditorProperty, value); }
        }

        private void OpenEditorDialog()
        {
            // Every open reads the properties afresh, so the dialog starts from the current
            // Expression, type, name and hint.
            var dialog = new ExpressionEditorDialog(OwnerActivity, Expression, ExpressionType, UseLocationExpression, DisplayName, HintText)
            {
                Title = CoreSharedStrings.Instance.ExpressionDialogTitle
            };

            if (dialog.ShowOkCancel())
            {
                // Setting the dependency property lets a two-way binding on Expression carry the
                // new argument outward.
                Expression = dialog.Argument;
            }
        }
    }
}
