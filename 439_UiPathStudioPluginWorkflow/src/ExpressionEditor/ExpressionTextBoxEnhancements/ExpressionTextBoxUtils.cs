/*
 * Connects an ExpressionTextBox with the ExpressionActivityEditor inside it. It walks logical
 * parents upward to find the owning text box, and looks into the text box's content, directly or
 * through one of two wrapper views, to find the native editor. GetBindedProperty works out which
 * ModelProperty a text box edits, trying several sources in turn, and OpenAdvancedEditor uses that
 * property to pick a dialog or popup editor. OpenCreateVariable blocks its caller in a nested
 * dispatcher frame until the create-variable popup closes or setup fails, then Reset rebuilds the
 * editor. Internal designer types and members are reached through reflection or dynamic access,
 * and failures there are traced rather than rethrown.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Activities.Presentation.View;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.BusinessExpressionTextBox;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.RegularExpressionTextBox;
using UiPath.Studio.Plugin.Workflow.Presentation.ExpressionEditor;
using UiPath.Studio.Plugin.Workflow.Shared.ExpressionEditor.Interfaces;
using ReflectionMagic;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
#pragma warning disable 1591
namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    public class ExpressionTextBoxUtils : IExpressionTextBoxUtils
    {
        /// <summary>
        /// Namespace-qualified name of an internal designer type. It is resolved inside the
        /// assembly of DialogPropertyValueEditor and used when a property has no EditorAttribute or
        /// its editor type name does not resolve.
        /// </summary>
        private const string FallbackEditorTypeName = "System.Activities.Presentation.View.ExpressionValueEditor";

        /// <summary>
        /// Resource key that IsInEditMode looks up on a TextualExpressionEditor; the found template
        /// is compared by reference with the editor's current ContentTemplate.
        /// </summary>
        private const string ExpressionTextBoxEditorKey = "editor";
       

        public ExpressionTextBox GetParentETB(ExpressionActivityEditor editor)
        {
            // Starts at the editor itself and follows FrameworkElement.Parent. The walk ends with
            // null when Parent is null or is not a FrameworkElement.
            for (FrameworkElement uiElement = editor; uiElement != null; uiElement = uiElement.Parent as FrameworkElement)
            {
                if (uiElement is ExpressionTextBox etb)
                    return etb;
            }
            return null;
        }

        public static ExpressionActivityEditor GetNativeEditor(ExpressionTextBox etb)
        {
            // The text box holds the native editor either directly or inside one of two wrapper
            // views, each exposing it differently.
            switch (etb.Content)
            {
                case ExpressionActivityEditor expressionActivityEditor:
                    return expressionActivityEditor;
                case RegularExpressionTextBoxView expressionTextBoxView:
                    // The regular view hosts the editor inside ActualEditor; the as-cast yields
                    // null if that content is some other type.
                    return expressionTextBoxView.ActualEditor.Content as ExpressionActivityEditor;
                case BusinessExpressionTextBoxView expressionTextBoxView:
                    return expressionTextBoxView.ExpressionEditor;
                default:
                    return null;
            }

        }

        public void Reset(ExpressionActivityEditor editor)
        {
            // Clearing and restoring OwnerActivity and ContentTemplate makes each property change
            // twice with the same final values, so change handling runs again and the content is
            // regenerated from the template.
            ModelItem ownerActivity = editor.OwnerActivity;
            editor.OwnerActivity = null;
            editor.OwnerActivity = ownerActivity;

            var etbContentTemplate = editor.ContentTemplate;
            editor.ContentTemplate = null;
            editor.ContentTemplate = etbContentTemplate;
            // A synchronous empty call at ApplicationIdle returns only after work queued at higher
            // priority, such as the layout caused by the resets, has run, so callers see the
            // rebuilt editor.
            editor.Dispatcher.Invoke(() => { }, DispatcherPriority.ApplicationIdle);
        }

        public void OpenCreateVariable(ExpressionActivityEditor editor)
        {
            // PushFrame below runs a nested message loop that returns only when this frame's
            // Continue is set to false, by the popup-closed handler or by the catch block.
            var createVariableFrame = new DispatcherFrame();

            CreateVariable();

            Dispatcher.PushFrame(createVariableFrame);

            // Runs synchronously up to its first await, then continues inside the nested frame. As
            // an async void method, no exception may leave it, so all work sits in the try.
            async void CreateVariable()
            {
                ExpressionEditorInstance editorInstance = null;
                // Kept in a variable so the handler can be removed again; both helpers do nothing
                // until the instance and the handler are both set.
                EventHandler popupClosedHandler = null;

                void SubscribePopupClosed()
                {
                    if (editorInstance != null && popupClosedHandler != null)
                        editorInstance.PopupClosed += popupClosedHandler;
                }

                void UnsubscribePopupClosed()
                {
                    if (editorInstance != null && popupClosedHandler != null)
                        editorInstance.PopupClosed -= popupClosedHandler;
                }

                try
                {
                    int attempts;
                    var etb = GetParentETB(editor);

                    // Entering edit mode makes the text box create its ExpressionEditorService,
                    // which does not happen immediately, hence the polling below.
                    etb.BeginEdit();

                    // Polls every 50 ms for at most 100 attempts, about 5 seconds. If the service
                    // never appears, the next statement throws and the catch releases the frame.
                    for (attempts = 0; etb.ExpressionEditorService == null && attempts < 100; ++attempts)
                        await Task.Delay(50);

                    // The casts throw if the service or its instance has another type; that also
                    // lands in the catch.
                    editorInstance = (ExpressionEditorInstance)((IExtendedExpressionEditorService)etb.ExpressionEditorService).EditorInstance;

                    // Waits up to about 5 more seconds for the host control to become visible. If
                    // editorInstance or HostControl is null, the lifted comparison is false and
                    // the loop ends at once.
                    for (attempts = 0; editorInstance?.HostControl?.IsVisible == false && attempts < 100; ++attempts)
                        await Task.Delay(50);

                    // Awaiting an empty ApplicationIdle operation lets pending layout and
                    // rendering finish before the command runs.
                    await etb.Dispatcher.BeginInvoke(() => { }, DispatcherPriority.ApplicationIdle);

                    if (editorInstance?.CreateVariableCommand?.CanExecute() == true)
                    {
                        // Unsubscribes first so the handler runs once, rebuilds the editor, and
                        // only then ends the frame so the blocked caller resumes.
                        popupClosedHandler = (sender, e) =>
                        {
                            UnsubscribePopupClosed();
                            Reset(editor);
                            createVariableFrame.Continue = false;
                        };

                        // Subscribing before Execute ensures a popup that closes during execution
                        // is still seen.
                        SubscribePopupClosed();

                        editorInstance.CreateVariableCommand.Execute();
                    }
                    else
                    {
                        // Thrown only to reach the shared catch, which traces it and releases the
                        // frame.
                        throw new InvalidOperationException($"Could not execute create variable command. Editor instance is {editorInstance}, command is {editorInstance?.CreateVariableCommand}.");
                    }
                }
                catch (Exception e)
                {
                    e.Trace();
                    UnsubscribePopupClosed();
                    // Without this, any failure would leave OpenCreateVariable blocked in its
                    // frame indefinitely.
                    createVariableFrame.Continue = false;
                }
            }

        }

        public void OpenAdvancedEditor(ExpressionTextBox etb)
        {
            try
            {
                // A null property makes GetEditorType throw, and the catch below only traces it.
                var modelProperty = GetBindedProperty(etb);

                var editorType = GetEditorType(modelProperty);
                // The instance exists only so its kind can be tested. A type without a public
                // parameterless constructor throws here and is traced. Editors of neither kind
                // below do nothing.
                var editor = Activator.CreateInstance(editorType);

                switch (editor)
                {
                    case DialogPropertyValueEditor _:
                        {
                            ExpressionEditorDialog dialog = new ExpressionEditorDialog(etb.OwnerActivity, modelProperty, etb.ExpressionType, etb.UseLocationExpression);

                            // The property is written only when the dialog is confirmed; cancel
                            // leaves it unchanged.
                            if (dialog.ShowOkCancel())
                            {
                                modelProperty.SetValue(dialog.Argument);
                            }
                            break;
                        }
                    case ExtendedPropertyValueEditor _:
                        // Routes the popup command with the native editor as target, so it fails
                        // silently if no native editor is found.
                        PropertyValueEditorCommands.ShowExtendedPopupEditor.Execute(null, GetNativeEditor(etb));
                        break;
                }
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }

        public bool IsInEditMode(ExpressionTextBox etb)
        {
            // Only a TextualExpressionEditor placed directly as content counts; wrapped views and
            // a null box give false.
            return (etb?.Content as TextualExpressionEditor) is TextualExpressionEditor editor && IsInEditMode(editor);
        }

        public bool IsInEditMode(TextualExpressionEditor editor)
        {
            // FindResource searches upward from the editor and throws if the key is found nowhere.
            return editor != null && editor.FindResource(ExpressionTextBoxEditorKey) == editor.ContentTemplate;
        }

        /// <summary>
        /// Tries, in order: a binding whose source is an ExpressionEditorDialog, the binding's
        /// resolved source, a PropertyName read from that source, the DataContext's ParentProperty
        /// name, and the last segment of PathToArgument or the binding path. The first non-null
        /// result wins; failures at each name-based step are traced and the next step is tried.
        /// </summary>
        public static ModelProperty GetBindedProperty(ExpressionTextBox etb)
        {
            if (etb == null)
                return null;

            ModelProperty modelProperty = null;
            BindingExpression bindingExpression = etb.GetBindingExpression(ExpressionTextBox.ExpressionProperty);
            if (bindingExpression != null)
            {
                if (bindingExpression.ResolvedSource is ExpressionEditorDialog dialog)
                    return dialog.OwnerProperty;
                modelProperty = TryGetModelPropertyFromBinding(bindingExpression);
                if ((ModelProperty)null == modelProperty)
                {
                    try
                    {
                        // ReflectionMagic's dynamic wrapper can also read a non-public
                        // PropertyName; a missing member throws and is traced.
                        dynamic s = bindingExpression.ResolvedSource?.AsDynamic().PropertyName;
                        modelProperty = GetFirstMatchingProperty(etb.OwnerActivity, s);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceInformation($"{nameof(GetBindedProperty)}: {ex}");
                    }
                }
            }
            if ((ModelProperty)null == modelProperty)
            {
                try
                {
                    // Read dynamically because the DataContext type is not known here; the pattern
                    // accepts only a string name.
                    dynamic et = etb.DataContext;
                    if (et?.ParentProperty?.PropertyName is string val)
                    {
                        modelProperty = GetFirstMatchingProperty(etb.OwnerActivity, val);
                    }
                }
                catch (Exception exception)
                {
                    Trace.TraceInformation($"{nameof(GetBindedProperty)}: {exception}");
                }
            }
            if ((ModelProperty)null == modelProperty)
            {
                try
                {
                    // PathToArgument takes precedence over the binding path. For example,
                    // "ModelItem.Condition" becomes "Condition", and a path without dots is used
                    // as is.
                    var path = etb.PathToArgument ?? bindingExpression?.ParentBinding?.Path.Path;
                    if (path?.IndexOf('.') >= 0)
                    {
                        path = path.Substring(path.LastIndexOf('.') + 1);
                    }
                    if (null != path)
                    {
                        modelProperty = GetFirstMatchingProperty(etb.OwnerActivity, path);
                    }
                }
                catch (Exception exception)
                {
                    Trace.TraceInformation($"{nameof(GetBindedProperty)}: {exception}");
                }
            }
            return modelProperty;
        }

        /// <summary>
        /// Finds the named dependency property on the object's own type. If it is bound, the
        /// binding is followed through TryGetModelPropertyFromBinding, the two methods recursing
        /// until a ModelItem source or a dead end; otherwise the property's current value is
        /// inspected.
        /// </summary>
        private static ModelProperty TryGetModelPropertyFromDepObj(DependencyObject dependencyObject, string dependencyPropertyName)
        {
            Type ownerType = dependencyObject.GetType();
            var depPropDescriptor = DependencyPropertyDescriptor.FromName(dependencyPropertyName, ownerType, ownerType, true);
            if (depPropDescriptor == null)
            {
                return null;
            }
            var modelProperty = BindingOperations.GetBindingExpression(dependencyObject, depPropDescriptor.DependencyProperty);
            if (modelProperty != null)
            {
                return TryGetModelPropertyFromBinding(modelProperty);
            }
            var value = depPropDescriptor.GetValue(dependencyObject);
            switch (value)
            {
                case ModelProperty modelProperty1:
                    return modelProperty1;
                case ModelItem modelItem:
                    {
                        // Climbs from an item, for example an expression held in an InArgument, to
                        // the nearest Argument item and returns the property that holds it; it
                        // reaches null if no ancestor is an Argument.
                        while (modelItem != null)
                        {
                            if (typeof(Argument).IsAssignableFrom(modelItem.ItemType))
                            {
                                return modelItem.Source;
                            }
                            modelItem = modelItem.Parent;
                        }
                        break;
                    }
                case BindingExpression bexp:
                    return TryGetModelPropertyFromBinding(bexp);
            }
            return null;
        }

        private static ModelProperty TryGetModelPropertyFromBinding(BindingExpression binding)
        {
            if (binding == null)
            {
                return null;
            }
            var resolvedSource = binding.ResolvedSource;
            switch (resolvedSource)
            {
                case ModelItem modelItem:
                    // The resolved property name indexes the item's properties directly.
                    return modelItem.Properties[binding.ResolvedSourcePropertyName];
                case DependencyObject dependencyObject:
                    return TryGetModelPropertyFromDepObj(dependencyObject, binding.ResolvedSourcePropertyName);
            }
            return null;
        }

        /// <summary>
        /// Breadth-first search over the owner's properties, with ordinal, case-sensitive name
        /// comparison, so a top-level match beats a nested one with the same name. Returns null for
        /// an empty name or missing owner.
        /// </summary>
        private static ModelProperty GetFirstMatchingProperty(ModelItem ownerActivity, string propertyName)
        {
            if (propertyName.IsNullOrEmpty() || ownerActivity == null)
            {
                return null;
            }
            Queue<ModelProperty> queue = new Queue<ModelProperty>();
            foreach (ModelProperty item in ownerActivity.Properties)
            {
                queue.Enqueue(item);
            }
            while (queue.Count != 0)
            {
                ModelProperty modelProperty = queue.Dequeue();
                if (modelProperty.Name.Equals(propertyName))
                {
                    return modelProperty;
                }
                // Descends only into non-null values whose TypeConverter resolves to a type
                // related to ExpandableObjectConverter; an unresolvable converter name gives null
                // and no descent.
                if (modelProperty.Attributes.OfType<TypeConverterAttribute>().FirstOrDefault() is TypeConverterAttribute typeConverterAttribute)
                {
                    Type type = Type.GetType(typeConverterAttribute.ConverterTypeName);
                    if (modelProperty.Value != null && type != null && (type.IsAssignableFrom(typeof(ExpandableObjectConverter)) || type.IsSubclassOf(typeof(ExpandableObjectConverter))))
                    {
                        IEnumerable<ModelProperty> properties = modelProperty.Value.Properties;
                        foreach (ModelProperty item in properties)
                        {
                            queue.Enqueue(item);
                        }
                    }
                }
            }
            return null;
        }

        public ModelProperty GetBindedProperty(ExpressionActivityEditor editor)
        {
            // A text box that cannot be found passes null, which yields null.
            return GetBindedProperty(this.GetParentETB(editor));
        }

        public IExpressionEditorWrapper ToWrapper(ExpressionActivityEditor editor)
        {
            // The wrapper receives this instance so it can call back into these helpers.
            return new ExpressionEditorWrapper(editor, this);
        }

        public static PropertyValue GetPropertyValueFor(ModelProperty property)
        {
            // Builds the designer's internal ModelPropertyEntry for the property, then a
            // ModelPropertyValue over that entry, and exposes it as the public PropertyValue. If
            // either type is not found, CreateInstance throws.
            object entryObj = Activator.CreateInstance(typeof(PropertyValueEditorCommands).Assembly.GetType("System.Activities.Presentation.Internal.PropertyEditing.Model.ModelPropertyEntry"), property, null);
            object propValueObj = Activator.CreateInstance(typeof(PropertyValueEditorCommands).Assembly.GetType("System.Activities.Presentation.Internal.PropertyEditing.Model.ModelPropertyValue"), entryObj);
            return propValueObj as PropertyValue;
        }

        public static string GetValidationError(TextualExpressionEditor editor)
        {
            if (editor is null)
                return null;

            try
            {
                var t = editor.GetType();

                // Only the Visual Basic editor runs its private static ValidateExpression first,
                // refreshing the message; other editors report whatever message they already hold.
                if (t.Name == "VisualBasicEditor")
                {
                    t.GetMethod("ValidateExpression", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { editor });
                }

                var errorMsgProp = t.GetProperty("ValidationErrorMessage", BindingFlags.NonPublic | BindingFlags.Instance);

                // Editors without this non-public property give null, as does any failure caught
                // below.
                return errorMsgProp?.GetValue(editor) as string;
            }
            catch (Exception e)
            {
                e.Trace();
                return null;
            }
        }

        public void ReplaceDefaultHint(ExpressionActivityEditor nativeEditor)
        {
            // Read-only editors show the empty hint; editable ones show the shared prompt to
            // choose a value.
            nativeEditor.HintText = nativeEditor.IsReadOnly ? strings.EmptyHintText : Shared.LocalizationResources.strings.ChooseAValue;
        }

        private static Type GetEditorType(ModelProperty modelProperty)
        {
            // Only the first EditorAttribute is considered.
            EditorAttribute editorAttr = modelProperty.Attributes.OfType<EditorAttribute>().FirstOrDefault();
            Type editorType = null;

            if (editorAttr?.EditorTypeName != null)
                editorType = Type.GetType(editorAttr.EditorTypeName);

            return editorType ?? GetFallbackEditorType();
        }

        /// <summary>
        /// ReflectionMagic resolves the internal type by name in the designer assembly; RealObject
        /// unwraps the actual Type.
        /// </summary>
        private static Type GetFallbackEditorType() =>
            typeof(DialogPropertyValueEditor).Assembly.GetDynamicType(FallbackEditorTypeName).RealObject;
    }
}
