/*
 * Shows or collapses the framework element this behavior is attached to inside an activity
 * designer, and sets its margin, based on feature flags and on the behavior's dependency
 * properties. Initialize finds the parent ActivityDesigner, gets the settings service, reads the
 * flags, and subscribes to Loaded, SettingsChanged and, for a DefaultActivityDesigner,
 * ViewModelConnected. Those events, and changes to ShowExpandedDesigner or
 * ExpandCollapseButtonVisibility, all lead to SetControlVisibility. SetControlVisibility asks
 * ShouldCollapse for a three-way answer: null leaves the element untouched, true collapses it, and
 * false shows it. Clear removes the same subscriptions, so it relies on Initialize having run
 * first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Activities.Presentation;
using System.Activities.Presentation.View;
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Controls;
using ReflectionMagic;
using UiPath.Studio.App.Desktop.Behaviors;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.App.Desktop.Extensions;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Behaviors;

[ExcludeFromCodeCoverage]
public class CollapseInCollapsedDesignerBehavior : BehaviorBase<FrameworkElement>
{
    /// <summary>
    /// View-state key checked on the model item; when the stored state is exactly true, the
    /// slim-view path returns null and the element keeps its current visibility.
    /// </summary>
    public const string DisabledBehaviorKey = "Disable_CollapseInCollapsedDesignerBehavior";

    /// <summary>
    /// Defaults to false; every change re-runs SetControlVisibility through OnShowExpandedChanged.
    /// </summary>
    public static readonly DependencyProperty ShowExpandedDesignerProperty = DependencyProperty.Register(
        nameof(ShowExpandedDesigner), typeof(bool), typeof(CollapseInCollapsedDesignerBehavior),
        new PropertyMetadata(false, OnShowExpandedChanged));

    /// <summary>
    /// Defaults to Visible; every change re-runs SetControlVisibility.
    /// </summary>
    public static readonly DependencyProperty ExpandCollapseButtonVisibilityProperty = DependencyProperty.Register(
        nameof(ExpandCollapseButtonVisibility), typeof(Visibility), typeof(CollapseInCollapsedDesignerBehavior),
        new PropertyMetadata(Visibility.Visible, OnExpandCollapseButtonVisibilityChanged));

    /// <summary>
    /// Used when the element is shown, unless its view element has MaximizeWhenRoot set, and when
    /// it is collapsed outside the slim collapsed view.
    /// </summary>
    public static readonly DependencyProperty DefaultMarginProperty = DependencyProperty.Register(
        nameof(DefaultMargin), typeof(Thickness), typeof(CollapseInCollapsedDesignerBehavior),
        new PropertyMetadata(new Thickness(0)));
    
    /// <summary>
    /// Applied only when the element is collapsed and the slim collapsed view is on.
    /// </summary>
    public static readonly DependencyProperty CollapsedMarginProperty = DependencyProperty.Register(
        nameof(CollapsedMargin), typeof(Thickness), typeof(CollapseInCollapsedDesignerBehavior),
        new PropertyMetadata(new Thickness(0)));
    
    /// <summary>
    /// Protected so the subclass can read it; recomputed by InitFeatureFlags on load and on each
    /// settings change.
    /// </summary>
    protected bool _isCollapsedViewSlim;
    /// <summary>
    /// Chooses the decision path in ShouldCollapse: the slim-view path when true, the older path
    /// when false.
    /// </summary>
    private bool _collapseAllFeatureFlag;
    private ISettingsServiceWrapper _settingsService;
    /// <summary>
    /// Stays null when the parent designer is not a DefaultActivityDesigner; it is kept so Clear
    /// can unsubscribe ViewModelConnected.
    /// </summary>
    private DefaultActivityDesigner _defaultActivityDesigner;
    
    public bool ShowExpandedDesigner
    {
        get => (bool)GetValue(ShowExpandedDesignerProperty);
        set => SetValue(ShowExpandedDesignerProperty, value);
    }

    public Visibility ExpandCollapseButtonVisibility
    {
        get => (Visibility)GetValue(ExpandCollapseButtonVisibilityProperty);
        set => SetValue(ExpandCollapseButtonVisibilityProperty, value);
    }
    
    public Thickness DefaultMargin
    {
        get => (Thickness)GetValue(DefaultMarginProperty);
        set => SetValue(DefaultMarginProperty, value);
    }
    
    public Thickness CollapsedMargin
    {
        get => (Thickness)GetValue(CollapsedMarginProperty);
        set => SetValue(CollapsedMarginProperty, value);
    }

    protected override void Initialize()
    {
        base.Initialize();
        // The result is dereferenced without a null check, so the behavior has to sit inside an
        // ActivityDesigner.
        var activityDesigner = AssociatedObject.GetParent<ActivityDesigner>();
        _settingsService = activityDesigner.Context.Services.GetService<ISettingsServiceWrapper>();
        // Must run after _settingsService is assigned, because InitFeatureFlags reads the plugin
        // settings from it.
        InitFeatureFlags();
        AssociatedObject.Loaded += AssociatedObject_Loaded;
        _settingsService.SettingsChanged += _settingsService_SettingsChanged;
        if (activityDesigner is DefaultActivityDesigner defaultActivityDesigner)
        {
            _defaultActivityDesigner = defaultActivityDesigner;
            _defaultActivityDesigner.ViewModelConnected += ActivityDesigner_ViewModelConnected;
        }
    }

    private void InitFeatureFlags()
    {
        var context = AssociatedObject.GetParent<ActivityDesigner>()?.Context;
        var designerConfigurationService = context?.Services.GetService<DesignerConfigurationService>();
        // Either source enables the slim view. For example, ModernCanvasEnabled true gives true
        // whatever the setting says, and a missing configuration service falls back to the setting
        // alone, because comparing with == true treats null as false.
        _isCollapsedViewSlim = designerConfigurationService?.ModernCanvasEnabled == true || _settingsService.GetWorkflowPluginSettings().IsCollapsedViewSlim == true;
        // A missing context yields false.
        _collapseAllFeatureFlag = context?.IsActivitySlimViewEnabled() ?? false;
    }

    private static void OnShowExpandedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is CollapseInCollapsedDesignerBehavior behavior)
        {
            behavior.SetControlVisibility();
        }
    }

    private static void OnExpandCollapseButtonVisibilityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is CollapseInCollapsedDesignerBehavior behavior)
        {
            behavior.SetControlVisibility();
        }
    }
    
    private void _settingsService_SettingsChanged(object sender, EventArgs e)
    {
        // The settings change may toggle the slim view, so the flags are re-read before visibility
        // is recomputed.
        InitFeatureFlags();
        SetControlVisibility();
    }

    private void ActivityDesigner_ViewModelConnected(object sender, EventArgs e)
    {
        SetControlVisibility();
    }
    
    private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
    {
        InitFeatureFlags();
        SetControlVisibility();
    }
    
    /// <summary>
    /// Returns null to mean "leave the element as it is"; the subclass overrides this.
    /// </summary>
    protected virtual bool? ShouldCollapse(WorkflowViewElement workflowViewElement)
    {
        if (_collapseAllFeatureFlag)
        {
            return ShouldCollapseAllActivitiesToSlimView(workflowViewElement);
        }
        return ShouldCollapseForOldView(workflowViewElement);
    }

    private bool ShouldCollapseForOldView(WorkflowViewElement workflowViewElement)
    {
        // When the flag is off, a view element with no content always collapses.
        if (workflowViewElement is { Content: null } && !_collapseAllFeatureFlag)
        {
            return true;
        }
        // Reached only from ShouldCollapseAllActivitiesToSlimView. Here the element collapses if
        // its model item is collapsible to the slim view or if the expanded designer is not
        // requested.
        if (_collapseAllFeatureFlag)
        {
            return workflowViewElement.ModelItem.IsCollapsibleToSlimView() || !ShowExpandedDesigner;
        }
        
        // For example, with ShowExpandedDesigner false, slim view on and the button Visible, the
        // element collapses. With the button not Visible, it collapses only if the element is
        // Collapsible and its parent always collapses children.
        return !ShowExpandedDesigner && _isCollapsedViewSlim && (ExpandCollapseButtonVisibility == Visibility.Visible || workflowViewElement.Collapsible && DoesParentAlwaysCollapseChildren(workflowViewElement));
    }
    
    /// <summary>
    /// Checks run in order: a null element collapses, a disabled view-state key gives null, and a
    /// model item collapsible to the slim view (called with true) collapses. Anything else falls
    /// back to the older rules.
    /// </summary>
    private bool? ShouldCollapseAllActivitiesToSlimView(WorkflowViewElement workflowViewElement)
    {
        if (workflowViewElement is null)
        {
            return true;
        }

        var viewStateService = workflowViewElement.ModelItem.GetEditingContext().Services.GetService<ViewStateService>();
        // A missing or non-boolean view state does not disable the behavior.
        if (viewStateService?.RetrieveViewState(workflowViewElement.ModelItem, DisabledBehaviorKey) is true) 
        {
            return null;
        }       
        if (workflowViewElement.ModelItem.IsCollapsibleToSlimView(true))
        {
            return true;
        }

        return ShouldCollapseForOldView(workflowViewElement);
    }

    private void SetControlVisibility()
    {
        var workflowViewElement = AssociatedObject.GetParent<WorkflowViewElement>();
        var shouldCollapse = ShouldCollapse(workflowViewElement);
        // A null answer skips both visibility and margin changes.
        if (shouldCollapse is null)
        {
            return;
        }

        if (shouldCollapse is true)
        {
            ShowCollapsed();            
        }
        else
        {
            ShowVisible(workflowViewElement);          
        }
    }

    private void ShowCollapsed()
    {
        if(AssociatedObject.Visibility != Visibility.Collapsed)
        {
            AssociatedObject.Visibility = Visibility.Collapsed;
        }
        // The margin is reassigned on every call, even when the visibility was already Collapsed.
        if(_isCollapsedViewSlim)
        {
            AssociatedObject.Margin = CollapsedMargin;
        }
        else
        {
            AssociatedObject.Margin = DefaultMargin;
        }
    }

    private void ShowVisible(WorkflowViewElement workflowViewElement)
    {
        if(AssociatedObject.Visibility != Visibility.Visible)
        {
            AssociatedObject.Visibility = Visibility.Visible;
        }
                        
        // A root view element that maximizes gets a zero margin; a null element gets
        // DefaultMargin.
        if(workflowViewElement?.MaximizeWhenRoot == true)
        {
            AssociatedObject.Margin = new Thickness(0);
        }
        else
        {
            AssociatedObject.Margin = DefaultMargin;
        }
    }

    protected override void Clear()
    {
        // Unsubscribes the same handlers that Initialize attached. _settingsService must already
        // be set.
        base.Clear();
        AssociatedObject.Loaded -= AssociatedObject_Loaded;
        _settingsService.SettingsChanged -= _settingsService_SettingsChanged;

        if (_defaultActivityDesigner is not null)
        {
            _defaultActivityDesigner.ViewModelConnected -= ActivityDesigner_ViewModelConnected;
        }
    }

    private static bool DoesParentAlwaysCollapseChildren(WorkflowViewElement element)
    {
        // Called through ReflectionMagic's dynamic wrapper, so the member is bound at runtime, and
        // a missing member fails only when this runs.
        return element.AsDynamic().DoesParentAlwaysCollapseChildren();
    }
}
