/*
 * Finds the ExpressionTextBox around an expression editor and the editor inside a box, works out
 * which ModelProperty of the owner activity a box edits, and drives editor UI: resetting, opening
 * the create-variable popup, opening an advanced editor, checking edit mode and reading validation
 * errors. GetBindedProperty tries the Expression binding first, then the binding source's
 * PropertyName, then the DataContext's parent property name, then PathToArgument or the binding
 * path. It resolves names by a breadth-first search of the owner activity's properties. Framework
 * internals are reached through reflection and dynamic calls, and many failures are traced instead
 * of thrown.
 */
using System;
using System.Activities;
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
using ReflectionMagic;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.BusinessExpressionTextBox;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.RegularExpressionTextBox;
namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    public static class ExpressionTextBoxUtils
    {
        /// <summary>
        /// Full name of the editor type used when a property has no loadable EditorAttribute type;
        /// it is looked up in the assembly that holds DialogPropertyValueEditor.
        /// </summary>
        private const string FallbackEditorTypeName = "System.Activities.Presentation.View.ExpressionValueEditor";

        /// <summary>
        /// Resource key of the template that IsInEditMode compares, by reference, with the editor's
        /// current ContentTemplate.
        /// </summary>
        private const string ExpressionTextBoxEditorKey = "editor";

        /// <summary>
        /// Gets the ExpressionTextBox that contains the receiving editor.
        /// Even though the ETB should be the exterior container in the visual tree, we still traverse the tree to make sure.
        /// </summary>
        public static ExpressionTextBox GetParentETB(ExpressionActivityEditor? editor)
        {
            // Starts at the editor itself and climbs the Parent chain while each parent is a
            // FrameworkElement; a null editor or a chain with no box yields null.
            for (FrameworkElement? element = editor; element != null; element = element.Parent as FrameworkElement)
            {
                if (element is ExpressionTextBox etb)
                {
                    return etb;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the ExpressionEditor that the ExpressionTextBox wraps.
        /// If the ExpressionTextBox is a regular one, the returned editor is part of a second nested ETB.
        /// </summary>
        public static ExpressionActivityEditor? GetNativeEditor(ExpressionTextBox? etb)
        {
            // A regular view holds a nested box whose Content is the editor, and a business view
            // exposes its editor directly; any other content gives null.
            return etb.Content switch
            {
                ExpressionActivityEditor editorCast => editorCast,
                RegularExpressionTextBoxView regularETBCast => regularETBCast.ActualEditor.Content as ExpressionActivityEditor,
                BusinessExpressionTextBoxView businessETBCast => businessETBCast.ExpressionEditor,
                _ => null
            };
        }

        /// <summary>
        /// Hack to trigger ETB/editor to start from beginning.
        /// </summary>
        public static void Reset(ExpressionActivityEditor editor)
        {
            // Setting each property to null and back raises two changes per property, so handlers
            // tied to OwnerActivity and ContentTemplate run again and the template is applied
            // anew.
            var owner = editor.OwnerActivity;
            editor.OwnerActivity = null;
            editor.OwnerActivity = owner;

            var contentTemplate = editor.ContentTemplate;
            editor.ContentTemplate = null;
            editor.ContentTemplate = contentTemplate;

            // Invoking an empty action at ApplicationIdle blocks until the dispatcher has finished
            // all higher-priority work, so the reapplied template is processed before Reset
            // returns.
            editor.Dispatcher.Invoke(() => { }, DispatcherPriority.ApplicationIdle);
        }

        public static void OpenCreateVariable(ExpressionActivityEditor? editor)
        {
            // This nested frame is pushed at the end, so the caller stays blocked while messages
            // keep being pumped; it ends only when the popup closes or a failure sets Continue to
            // false.
            var createVariableFrame = new DispatcherFrame();

            // As an async void local function it runs synchronously up to its first await, then
            // continues on the dispatcher inside the pushed frame; it catches its own exceptions.
            async void openVariableCreator()
            {
                ExpressionEditorInstance? editorInstance = null;
                EventHandler? popupClosedHandler = null;
                // Both helpers check for null because the catch block can run before the instance
                // or handler has been set.
                void subscribePopupClosedHandler()
                {
                    if (editorInstance != null && popupClosedHandler != null)
                    {
                        editorInstance.PopupClosed += popupClosedHandler;
                    }
                }

                void unsubscribePopupClosedHandler()
                {
                    if (editorInstance != null && popupClosedHandler != null)
                    {
                        editorInstance.PopupClosed -= popupClosedHandler;
                    }
                }

                try
                {
                    var etb = GetParentETB(editor);
                    // After BeginEdit the service may appear later, so this polls up to 100 times
                    // at 50 ms, about five seconds. If it is still null, the next member access
                    // throws and the catch releases the frame.
                    etb.BeginEdit();
                    for (int i = 0; etb.ExpressionEditorService == null && i < 100; i++)
                    {
                        await Task.Delay(50);
                    }
                    var expressionEditorService = (IExtendedExpressionEditorService)etb.ExpressionEditorService;
                    editorInstance = expressionEditorService.EditorInstance;

                    // The same wait for the host control to become visible; a null instance or
                    // host ends the loop at once, since a null result does not equal false.
                    for (int i = 0; editorInstance?.HostControl?.IsVisible == false && i < 100; i++)
                    {
                        await Task.Delay(50);
                    }
                    // Yields until the dispatcher is idle, so pending layout and loading work
                    // finishes before the command is checked.
                    await etb.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => { }));

                    if (editorInstance?.CreateVariableCommand?.CanExecute() == true)
                    {
                        // The handler removes itself so it runs once, resets the editor and ends
                        // the nested frame, which lets OpenCreateVariable return.
                        popupClosedHandler = (sender, e) =>
                        {
                            unsubscribePopupClosedHandler();
                            Reset(editor);
                            createVariableFrame.Continue = false;
                        };
                        subscribePopupClosedHandler();
                        editorInstance.CreateVariableCommand.Execute();
                    }
                    else
                    {
                        throw new InvalidOperationException($"Could not execute create variable command. Editor instance is {editorInstance}, command is {editorInstance?.CreateVariableCommand}.");
                    }

                    etb = null;
                }
                catch (Exception ex)
                {
                    // Without clearing Continue here, PushFrame below would never return after a
                    // failure.
                    ex.Trace();
                    unsubscribePopupClosedHandler();
                    createVariableFrame.Continue = false;
                }
            }

            // Runs until the first await, then PushFrame pumps messages so the awaited
            // continuations can run.
            openVariableCreator();

            Dispatcher.PushFrame(createVariableFrame);
        }

        public static void OpenAdvancedEditor(ExpressionTextBox? etb)
        {
            try
            {
                // A null property makes GetEditorType throw, and the catch traces it. Dialog
                // editors open with a PropertyValue built for the property, and extended editors
                // open through the popup command aimed at the native editor. Any other editor type
                // does nothing.
                ModelProperty prop = GetBindedProperty(etb);
                switch (Activator.CreateInstance(GetEditorType(prop)))
                {
                    case DialogPropertyValueEditor editor:
                        editor.ShowDialog(GetPropertyValueFor(prop), null);
                        break;
                    case ExtendedPropertyValueEditor _:
                        PropertyValueEditorCommands.ShowExtendedPopupEditor.Execute(null, GetNativeEditor(etb));
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        public static bool IsInEditMode(ExpressionTextBox? etb)
        {
            if (etb?.Content is not TextualExpressionEditor editor)
            {
                return false;
            }
            return IsInEditMode(editor);
        }

        public static bool IsInEditMode(this TextualExpressionEditor? editor)
        {
            if (editor == null)
            {
                return false;
            }
            // Reference equality: the editor counts as editing only when its current template is
            // the very instance stored under the resource key.
            return editor.FindResource(ExpressionTextBoxEditorKey) == editor.ContentTemplate;
        }

        public static ModelProperty? GetBindedProperty(ExpressionTextBox? etb)
        {
            if (etb == null)
            {
                return null;
            }

            ModelProperty? prop = null;

            // Stage one resolves the property straight from the binding on Expression, through the
            // binding's resolved source.
            var expressionBinding = etb.GetBindingExpression(ExpressionTextBox.ExpressionProperty);
            if (expressionBinding != null)
            {
                prop = TryGetModelPropertyFromBinding(expressionBinding);
                if (prop == null)
                {
                    try
                    {
                        // A dynamic read of PropertyName on the resolved source; a source without
                        // that member throws, which is traced and leaves prop null for the next
                        // stage.
                        var mi = expressionBinding.ResolvedSource?.AsDynamic().PropertyName;
                        prop = GetFirstMatchingProperty(etb.OwnerActivity, mi);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceInformation($"GetBindedProperty: {ex}");
                    }
                }
            }

            if (prop == null)
            {
                try
                {
                    // Stage two uses the name of the DataContext's ParentProperty, read
                    // dynamically; a DataContext without it throws and is traced.
                    var name = ((dynamic)etb.DataContext)?.ParentProperty?.PropertyName as string;
                    if (name != null)
                    {
                        prop = GetFirstMatchingProperty(etb.OwnerActivity, name);
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceInformation($"GetBindedProperty: {ex}");
                }
            }

            if (prop == null)
            {
                try
                {
                    // PathToArgument wins over the binding path. For a dotted name only the last
                    // segment is kept, e.g. "Arguments.Value" becomes "Value"; a name without a
                    // dot is used whole.
                    var name = etb.PathToArgument ?? expressionBinding?.ParentBinding?.Path.Path;
                    if ((name?.IndexOf('.') ?? -1) >= 0)
                    {
                        name = name.Substring(name.LastIndexOf('.') + 1);
                    }
                    if (name != null)
                    {
                        prop = GetFirstMatchingProperty(etb.OwnerActivity, name);
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceInformation($"GetBindedProperty: {ex}");
                }
            }

            return prop;
        }

        /// <summary>
        /// Attempts to get a <see cref="ModelProperty"/> from the dependency object specified based on the provided property name.
        /// This method acts as a safer way of getting a ModelProperty, without throwing exceptions in case of failure.
        /// </summary>
        private static ModelProperty? TryGetModelPropertyFromDepObj(DependencyObject dependencyObject, string? dependencyPropertyName)
        {
            var type = dependencyObject.GetType();
            // The type serves as both owner and target type, so the name is resolved against the
            // object's own type; an unknown name returns null.
            var propDescriptor = DependencyPropertyDescriptor.FromName(dependencyPropertyName, type, type, true);
            if (propDescriptor == null)
            {
                return null;
            }

            // A bound property is followed through its binding recursively; otherwise its current
            // value is inspected.
            var bindingExpression = BindingOperations.GetBindingExpression(dependencyObject, propDescriptor.DependencyProperty);
            if (bindingExpression != null)
            {
                return TryGetModelPropertyFromBinding(bindingExpression);
            }

            var dependencyObjectValue = propDescriptor.GetValue(dependencyObject);
            switch (dependencyObjectValue)
            {
                case ModelProperty modelPropRes:
                    return modelPropRes;
                case ModelItem modelItemRes:
                    // Climbs the model tree from the item to the first ancestor, or the item
                    // itself, whose type is an Argument, and returns the property that holds it;
                    // reaching the root gives null.
                    while (modelItemRes != null)
                    {
                        if (typeof(Argument).IsAssignableFrom(modelItemRes.ItemType))
                        {
                            return modelItemRes.Source;
                        }
                        modelItemRes = modelItemRes.Parent;
                    }
                    break;
                case BindingExpression otherBindingExpressionResult:
                    return TryGetModelPropertyFromBinding(otherBindingExpressionResult);
            }

            return null;
        }

        /// <summary>
        /// Attempts to get a <see cref="ModelProperty"/> from the binding expression provided.
        /// This method acts as a safer way of getting a ModelProperty, without throwing exceptions in case of failure.
        /// </summary>
        private static ModelProperty? TryGetModelPropertyFromBinding(BindingExpression? binding)
        {
            if (binding == null)
            {
                return null;
            }

            switch (binding.ResolvedSource)
            {
                case ModelItem modelItemRes:
                    // Looks up the bound property by name on the model item's property collection.
                    return modelItemRes.Properties[binding.ResolvedSourcePropertyName];
                case DependencyObject doSource:
                    return TryGetModelPropertyFromDepObj(doSource, binding.ResolvedSourcePropertyName);
            }

            return null;
        }

        /// <summary>
        /// Tries to get the modelProperty from the provided ownerActivity that has a name equal to the property name.
        /// Performs a breadth-first traversal of the owner activity's properties.
        /// </summary>
        private static ModelProperty? GetFirstMatchingProperty(ModelItem ownerActivity, string propertyName)
        {
            // The name match below uses string Equals, which is ordinal and case-sensitive.
            if (propertyName.IsNullOrEmpty() || ownerActivity == null)
            {
                return null;
            }

            var properties = new Queue<ModelProperty>();
            foreach (var property in ownerActivity.Properties)
            {
                properties.Enqueue(property);
            }

            while (properties.Count > 0)
            {
                var peek = properties.Dequeue();
                if (peek.Name.Equals(propertyName))
                {
                    return peek;
                }

                // Only non-null values whose converter is ExpandableObjectConverter, a base type
                // of it or a subclass of it are expanded. Their nested properties are queued
                // behind all top-level ones, so a top-level match is found before any nested one.
                // A converter name that Type.GetType cannot resolve stops the expansion.
                var typeConverterAttribute = peek.Attributes.OfType<TypeConverterAttribute>().FirstOrDefault();
                if (typeConverterAttribute != null &&
                    peek.Value != null)
                {
                    var converterType = Type.GetType(typeConverterAttribute.ConverterTypeName);
                    if (converterType != null &&
                        (converterType.IsAssignableFrom(typeof(ExpandableObjectConverter)) ||
                        converterType.IsSubclassOf(typeof(ExpandableObjectConverter))))
                    {
                        foreach (var property in peek.Value.Properties)
                        {
                            properties.Enqueue(property);
                        }
                    }
                }
            }

            return null;
        }

        public static ModelProperty? GetBindedProperty(ExpressionActivityEditor? editor)
        {
            return GetBindedProperty(GetParentETB(editor));
        }

        public static IExpressionEditorWrapper ToWrapper(this ExpressionActivityEditor? editor)
        {
            return new ExpressionEditorWrapper(editor, new ExpressionTextBoxUtilsWrapper());
        }

        public static PropertyValue GetPropertyValueFor(ModelProperty property)
        {
            // Builds the framework's internal entry type for the property, then its value type
            // over that entry, both found by full name in the assembly of
            // PropertyValueEditorCommands; a missing type makes CreateInstance throw.
            var modelPropertyEntry = Activator.CreateInstance(typeof(PropertyValueEditorCommands).Assembly.GetType("System.Activities.Presentation.Internal.PropertyEditing.Model.ModelPropertyEntry"), property, null);
            return Activator.CreateInstance(typeof(PropertyValueEditorCommands).Assembly.GetType("System.Activities.Presentation.Internal.PropertyEditing.Model.ModelPropertyValue"), modelPropertyEntry) as PropertyValue;
        }

        public static string? GetValidationError(TextualExpressionEditor? editor)
        {
            if (editor == null)
            {
                return null;
            }
            try
            {
                var editorType = editor.GetType();
                // Only an editor whose type name is VisualBasicEditor first runs the static
                // non-public ValidateExpression on itself. Every editor then has its non-public
                // ValidationErrorMessage read, and a missing property or a non-string value gives
                // null.
                if (editorType.Name == "VisualBasicEditor")
                {
                    editorType.GetMethod("ValidateExpression", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { editor });
                }
                var error = editorType.GetProperty("ValidationErrorMessage", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(editor) as string;
                return error;
            }
            catch (Exception ex)
            {
                ex.Trace();
                return null;
            }
        }

        /// <summary>
        /// Whether the property's editor (its EditorAttribute) is one of the given kinds, by the start
        /// of its type name: such editors show their own UI, so the expression helpers stay away. A
        /// property with no editor attribute has none of them.
        /// </summary>
        public static bool IsDefaultEditorForPropertyInList(this ModelProperty? property, IEnumerable<string> editorTypeNamePrefixes)
        {
            var editorTypeName = property?.Attributes.OfType<EditorAttribute>().FirstOrDefault()?.EditorTypeName;
            return editorTypeName != null && editorTypeNamePrefixes.Any(prefix => editorTypeName.StartsWith(prefix, StringComparison.Ordinal));
        }

        /// <summary>
        /// Try to get the editor type specified in modelproperty. If can't be found, fallback on ExpressionValueEditor
        /// </summary>
        private static Type GetEditorType(ModelProperty modelProperty)
        {
            // The first EditorAttribute wins. Type.GetType with throwOnError false returns null
            // for a type that cannot be loaded, which selects the fallback.
            var platformEditor = modelProperty.Attributes.OfType<EditorAttribute>().FirstOrDefault();
            Type res = null;

            if (platformEditor?.EditorTypeName != null)
            {
                res = Type.GetType(platformEditor.EditorTypeName, false);
            }
            return res ?? GetFallbackEditorType();
        }

        private static Type GetFallbackEditorType()
        {
            // Looks up the fallback type by full name in the assembly of
            // DialogPropertyValueEditor, through the ReflectionMagic dynamic wrapper, and unwraps
            // it to the Type itself.
            return typeof(DialogPropertyValueEditor)
                .Assembly
                .GetDynamicType(FallbackEditorTypeName)
                .RealObject;
        }
    }
}
