/*
 * Swaps the display template of the Visual Basic expression editor inside expression text boxes
 * for a template taken from the supplied resources, and does so only while the look and feel is
 * enabled. Enable reads the template through the dispatcher, resolves the editor type and
 * registers a class-wide Loaded handler for it. Disable only clears a flag, so the handler stays
 * registered but returns early. For each loaded editor, SetupEditor finds the parent
 * ExpressionTextBox and its bound property and installs the template. It then subscribes to
 * owner-activity changes, which re-run the setup, and to Unloaded, which removes both
 * subscriptions.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.ComponentModel;
using System.Windows;
using ReflectionMagic;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.BusinessExpressionTextBox
{
    internal class BusinessExpressionTextBoxLookAndFeel : IExpressionTextBoxLookAndFeel
    {
        /// <summary>
        /// Key in the editor's Resources dictionary that SetupEditor overwrites with the custom
        /// template.
        /// </summary>
        private const string InnerEditorViewKey = "textblock";
        /// <summary>
        /// Resolved by name from the assembly that defines ExpressionTextBox when Enable first
        /// runs.
        /// </summary>
        private const string VisualBasicEditorTypeName = "System.Activities.Presentation.View.VisualBasicEditor";

        private Type _editorType;
        /// <summary>
        /// Stays null until Enable loads it, and Enable uses that null as its "not yet initialized"
        /// check.
        /// </summary>
        private DataTemplate _editorViewDataTemplate;
        private readonly IDispatcherService _dispatcher;
        private readonly Func<ITextBoxResources> _getGetTextBoxViewResources;
        /// <summary>
        /// WPF class handlers cannot be unregistered, so Disable works only through this flag,
        /// which OnEditorLoaded checks.
        /// </summary>
        private bool _isInUse;
        /// <summary>
        /// Descriptor for the OwnerActivity dependency property, used to watch each text box for a
        /// change of owning activity.
        /// </summary>
        private static readonly DependencyPropertyDescriptor OwnerPropertyDescriptor =
            DependencyPropertyDescriptor.FromName("OwnerActivity", typeof(ExpressionTextBox), typeof(ExpressionTextBox));

        public BusinessExpressionTextBoxLookAndFeel(IDispatcherService dispatcher,
            Func<ITextBoxResources> getTextBoxViewResources)
        {
            _dispatcher = dispatcher;
            _getGetTextBoxViewResources = getTextBoxViewResources;
        }

        public void Disable()
        {
            _isInUse = false;
        }

        public void Enable()
        {
            if (_editorViewDataTemplate == null)
            {
                // A null resources object leaves the template null.
                _dispatcher.Invoke(() => {
                    _editorViewDataTemplate = _getGetTextBoxViewResources()?.EditorViewDataTemplate;
                }, true);

                _editorType =
                    typeof(ExpressionTextBox).Assembly.GetType(VisualBasicEditorTypeName);

                // The handler fires for every instance of the editor type in the application, not
                // only for editors created after this call.
                EventManager.RegisterClassHandler(_editorType, FrameworkElement.LoadedEvent, new RoutedEventHandler(OnEditorLoaded));
            }

            _isInUse = true;
        }

        private void OnEditorLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded keeps arriving after Disable because the class registration persists.
            if (!_isInUse)
            {
                return;
            }

            if (sender is TextualExpressionEditor editor)
            {
                SetupEditor(editor);
            }
        }

        private void SetupEditor(TextualExpressionEditor editor)
        {
            var assetExpressionTextBox = ExpressionTextBoxUtils.GetParentETB(editor);

            var bindedProperty = ExpressionTextBoxUtils.GetBindedProperty(assetExpressionTextBox);

            // Editors whose text box has no bound property keep their default look.
            if (bindedProperty == null)
            {
                return;
            }

            // It works badly with null -> destroy editor content and recreate it
            if (editor.Resources[InnerEditorViewKey] == _editorViewDataTemplate)
            {
                editor.Resources[InnerEditorViewKey] = null;
            }

            // If this template was already present, it was set to null just above, so this
            // assignment is a real change that rebuilds the content.
            editor.Resources[InnerEditorViewKey] = _editorViewDataTemplate;

            // Only the display state gets the new content template; an editor in edit mode
            // receives just the resource swap.
            if (editor.IsInEditMode() == false)
            {
                // Same null-then-set step as for the resource, so reapplying the same template
                // still takes effect.
                if (editor.ContentTemplate == _editorViewDataTemplate)
                {
                    editor.ContentTemplate = null;
                }

                editor.ContentTemplate = _editorViewDataTemplate;
                // Read through AsDynamic, which can reach members that are not publicly exposed.
                if (!assetExpressionTextBox.AsDynamic().IsInlinePropertyEditor)
                {
                    // True when the bound property is an OutArgument or InOutArgument type or
                    // derives from one. For example, OutArgument<string> gives true and
                    // InArgument<int> gives false.
                    assetExpressionTextBox.UseLocationExpression =
                        typeof(OutArgument).IsAssignableFrom(bindedProperty.PropertyType) || 
                        typeof(InOutArgument).IsAssignableFrom(bindedProperty.PropertyType);
                }
            }

            // Removing before adding keeps exactly one subscription, even when SetupEditor runs
            // again for the same text box on a later Loaded or an owner change.
            OwnerPropertyDescriptor.RemoveValueChanged(assetExpressionTextBox, OwnerActivityChanged);
            OwnerPropertyDescriptor.AddValueChanged(assetExpressionTextBox, OwnerActivityChanged);

            assetExpressionTextBox.Unloaded -= ExpressionTextBox_Unloaded;
            assetExpressionTextBox.Unloaded += ExpressionTextBox_Unloaded;
        }

        /// <summary>
        /// Re-applies the setup when the owning activity changes, reaching the text box's inner
        /// editor through its non-public editor member.
        /// </summary>
        private void OwnerActivityChanged(object sender, EventArgs args)
        {
            if (sender is ExpressionTextBox expressionTextBox && expressionTextBox.AsDynamic()?.editor?.RealObject is TextualExpressionEditor editor)
            {
                SetupEditor(editor);
            }
        }

        /// <summary>
        /// Drops both subscriptions taken in SetupEditor, so that value-changed tracking no longer
        /// references an unloaded text box.
        /// </summary>
        private void ExpressionTextBox_Unloaded(object sender, RoutedEventArgs e)
        {
            if (sender is ExpressionTextBox expressionTextBox)
            {
                expressionTextBox.Unloaded -= ExpressionTextBox_Unloaded;
                OwnerPropertyDescriptor.RemoveValueChanged(expressionTextBox, OwnerActivityChanged);
            }
        }
    }
}
