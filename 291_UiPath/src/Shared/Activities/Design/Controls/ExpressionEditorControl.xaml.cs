/*
 * Code-behind for an editor control that exposes the owner activity, expression, type and display
 * settings as dependency properties for its XAML to bind. Its only logic runs when the inner
 * expression text box loads. In location mode it rebinds the text box's expression through an
 * argument-to-expression converter with the "Out" parameter, and if asked it focuses the box and
 * starts editing. The handler then unsubscribes itself, so later reloads keep whatever binding and
 * focus state they already have.
 */
using System;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Data;
using UiPath.Shared.Activities.Design.Localization;

namespace UiPath.Shared.Activities.Design.Controls
{
    public partial class ExpressionEditorControl
    {
        public static readonly DependencyProperty OwnerActivityProperty =
            DependencyProperty.Register(nameof(OwnerActivity), typeof(ModelItem), typeof(ExpressionEditorControl));
        public static readonly DependencyProperty ExpressionProperty =
            DependencyProperty.Register(nameof(Expression), typeof(ModelItem), typeof(ExpressionEditorControl));
        public static readonly DependencyProperty ExpressionTypeProperty =
            DependencyProperty.Register(nameof(ExpressionType), typeof(Type), typeof(ExpressionEditorControl));
        public static readonly DependencyProperty UseLocationExpressionProperty =
            DependencyProperty.Register(nameof(UseLocationExpression), typeof(bool), typeof(ExpressionEditorControl));
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register(nameof(DisplayName), typeof(string), typeof(ExpressionEditorControl));
        /// <summary>
        /// Until a value is set, the hint falls back to the shared localized default label text.
        /// </summary>
        public static readonly DependencyProperty HintTextProperty =
            DependencyProperty.Register(nameof(HintText), typeof(string), typeof(ExpressionEditorControl),
                new PropertyMetadata(CoreSharedStrings.Instance.DefaultLabelText));
        public static readonly DependencyProperty IsExpressionFocusedProperty =
            DependencyProperty.Register(nameof(IsExpressionFocused), typeof(bool), typeof(ExpressionEditorControl));
        public static readonly DependencyProperty IsPropertyEditorProperty =
            DependencyProperty.Register(nameof(IsPropertyEditor), typeof(bool), typeof(ExpressionEditorControl));

        public ExpressionEditorControl()
        {
            InitializeComponent();
            // The handler is hooked to the text box rather than to this control, so the rebinding
            // and focus below wait until the box itself has loaded.
            ExpressionTextBoxId.Loaded += ExpressionEditorLoaded;
        }

        public ModelItem OwnerActivity
        {
            get { return GetValue(OwnerActivityProperty) as ModelItem; }
            set { SetValue(OwnerActivityProperty, value); }
        }

        public ModelItem Expression
        {
            get { return GetValue(ExpressionProperty) as ModelItem; }
            set { SetValue(ExpressionProperty, value); }
        }

        public Type ExpressionType
        {
            get { return GetValue(ExpressionTypeProperty) as Type; }
            set { SetValue(ExpressionTypeProperty, value); }
        }

        public bool UseLocationExpression
        {
            // The pattern match turns an unset or non-bool value into false instead of throwing.
            get { return GetValue(UseLocationExpressionProperty) is bool bValue && bValue; }
            set { SetValue(UseLocationExpressionProperty, value); }
        }

        public string DisplayName
        {
            get { return GetValue(DisplayNameProperty) as string; }
            set { SetValue(DisplayNameProperty, value); }
        }

        public string HintText
        {
            get { return GetValue(HintTextProperty) as string; }
            set { SetValue(HintTextProperty, value); }
        }

        public bool IsExpressionFocused
        {
            get { return GetValue(IsExpressionFocusedProperty) is bool bValue && bValue; }
            set { SetValue(IsExpressionFocusedProperty, value); }
        }

        public bool IsPropertyEditor
        {
            get { return GetValue(IsPropertyEditorProperty) is bool bValue && bValue; }
            set { SetValue(IsPropertyEditorProperty, value); }
        }

        private void ExpressionEditorLoaded(object sender, RoutedEventArgs e)
        {
            if (UseLocationExpression)
            {
                // The binding reads Expression from the element named ExpressionEditor in the XAML
                // and works in both directions; the "Out" parameter makes the converter treat the
                // argument as an out-argument (location) expression.
                var binding = new Binding("Expression")
                {
                    ElementName = "ExpressionEditor",
                    Converter = new ArgumentToExpressionConverter(),
                    ConverterParameter = "Out",
                    Mode = BindingMode.TwoWay
                };

                // UpdateTarget pushes the current source value into the text box at once instead
                // of waiting for the next change.
                BindingOperations.SetBinding(ExpressionTextBoxId, ExpressionTextBox.ExpressionProperty, binding)
                    .UpdateTarget();
            }

            if (IsExpressionFocused)
            {
                ExpressionTextBoxId.Focus();
                ExpressionTextBoxId.BeginEdit();
            }

            // Unsubscribing keeps the rebinding and BeginEdit from repeating if the text box is
            // unloaded and loaded again.
            ExpressionTextBoxId.Loaded -= ExpressionEditorLoaded;
        }
    }
}
