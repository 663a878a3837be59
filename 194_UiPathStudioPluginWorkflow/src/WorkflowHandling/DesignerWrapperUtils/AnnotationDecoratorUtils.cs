/*
 * Connects a workflow ActivityDesigner's annotation display to a docked annotation decorator built
 * through reflection. The needed types are resolved by name from the ActivityDesigner assembly and
 * cached, and the designer's annotationManager member is reached through ReflectionMagic's dynamic
 * wrapper. CreateAndLinkStandardAnnotationDecorator finds two named template parts and puts a new
 * decorator into the decorator slot. It then builds a visual provider from an indicator adapter
 * and that decorator, and swaps the provider into the annotation manager.
 * UnlinkStandardAnnotationDecorator only uninitializes the manager.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Activities.Presentation;
using ReflectionMagic;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.DesignerWrapperUtils;

public static class AnnotationDecoratorUtils
{
    private const string AnnottationIndicatorName = "AnnotationIndicator_570C5205_7195_4d4e_953A_8E4B57EF7E7F";
    private const string DockedAnnotationDecoratorName = "DockedAnnotationDecorator_570C5205_7195_4d4e_953A_8E4B57EF7E7F";
    private const string DockedAnnotationDecoratorTypeName = "System.Activities.Presentation.DockedAnnotationDecorator";
    private const string DockedAnnotationDecoratorUiId = "swd:DockedAnnotationDecorator_1";
    private const string UIElementToAnnotationIndicatorAdapterTypeName = "System.Activities.Presentation.Annotations.UIElementToAnnotationIndicatorAdapter";
    private const string ActivityDesignerAnnotationVisualProviderTypeName = "System.Activities.Presentation.ActivityDesigner+ActivityDesignerAnnotationVisualProvider";

    /// <summary>
    /// Keyed by full type name. GetOrAdd runs TypeLookupFactory on first use of a name, and later
    /// calls reuse the cached Type.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Type> s_TypeCache = new();

    /// <summary>
    /// Creates the standard docked annotation decorator and links it to the annotation manager using reflection
    /// </summary>
    /// <param name="activityDesigner"></param>
    internal static void CreateAndLinkStandardAnnotationDecorator(ActivityDesigner activityDesigner)
    {
        //AnnotationControl
        UIElement annotationIndicatorElement = activityDesigner.Template.FindName(AnnottationIndicatorName, activityDesigner) as UIElement;
        // Without the indicator part, the method returns before creating anything or touching the
        // annotation manager.
        if (annotationIndicatorElement == null)
        {
            return;
        }
        //DockedAnnotationDecorator
        ContentControl decorator = activityDesigner.Template.FindName(DockedAnnotationDecoratorName, activityDesigner) as ContentControl;
        // Same early exit when the template has no decorator slot, so a half-built link never
        // occurs.
        if (decorator == null)
        {
            return;
        }

        var dockedAnnotationDecoratorType = s_TypeCache.GetOrAdd(DockedAnnotationDecoratorTypeName, TypeLookupFactory);
        var uiElementToAnnotationIndicatorAdapterType = s_TypeCache.GetOrAdd(UIElementToAnnotationIndicatorAdapterTypeName, TypeLookupFactory);
        var activityDesignerAnnotationVisualProviderType = s_TypeCache.GetOrAdd(ActivityDesignerAnnotationVisualProviderTypeName, TypeLookupFactory);
        
        Decorator decoratorInstance = Activator.CreateInstance(dockedAnnotationDecoratorType) as Decorator;
        // Gives the new decorator a fixed Uid before it is placed in the slot.
        decoratorInstance.SetValue(UIElement.UidProperty, DockedAnnotationDecoratorUiId);
        decorator.Content = decoratorInstance;
        
        // Constructor arguments are matched by position: the adapter wraps the indicator element,
        // and the provider takes the adapter first and then the decorator.
        object typedAnnotationIndicatorElement = Activator.CreateInstance(uiElementToAnnotationIndicatorAdapterType, annotationIndicatorElement);
        object annotationVisualProvider = Activator.CreateInstance(activityDesignerAnnotationVisualProviderType, typedAnnotationIndicatorElement, decoratorInstance);

        dynamic activityDesignerDynamic = activityDesigner.AsDynamic();
        dynamic annotationManager = activityDesignerDynamic.annotationManager;
        // The manager is uninitialized, given the new provider, and then initialized again, so
        // initialization runs with the new provider in place.
        annotationManager.Uninitialize();
        annotationManager.AnnotationVisualProvider = annotationVisualProvider;
        annotationManager.Initialize();
    }

    /// <summary>
    /// Uninitializes the annotation manager associated to the given ActivityDesigner
    /// </summary>
    /// <param name="activityDesigner"></param>
    internal static void UnlinkStandardAnnotationDecorator(ActivityDesigner activityDesigner)
    {
        // A null designer gives a null manager, and the null-conditional call then skips
        // Uninitialize, making this a no-op.
        dynamic annotationManager = activityDesigner?.AsDynamic().annotationManager;
        annotationManager?.Uninitialize();
    }

    private static Type TypeLookupFactory(string typeName)
    {
        // Only the three known names are mapped, each searched in the ActivityDesigner assembly.
        // Any other name throws NotSupportedException, and Assembly.GetType returns null when the
        // assembly lacks the type.
        return typeName switch
        {
            DockedAnnotationDecoratorTypeName => typeof(ActivityDesigner).Assembly.GetType(DockedAnnotationDecoratorTypeName),
            UIElementToAnnotationIndicatorAdapterTypeName => typeof(ActivityDesigner).Assembly.GetType(UIElementToAnnotationIndicatorAdapterTypeName),
            ActivityDesignerAnnotationVisualProviderTypeName => 
                typeof(ActivityDesigner).Assembly.GetType(ActivityDesignerAnnotationVisualProviderTypeName),
            _ => throw new NotSupportedException($"Unknwon type name {typeName}")
        };
    }
}
