/*
 * Applies the regular expression text box view to ExpressionTextBox controls as they load, but
 * only while Enable has been called more recently than Disable. The constructor registers a Loaded
 * class handler that fires for every ExpressionTextBox, and the flag decides whether it acts.
 * Setup is queued on the dispatcher. It skips boxes that already have the view, boxes with no
 * bound property, and properties whose default editor matches a disallowed prefix. Setup runs
 * again whenever the box's OwnerActivity changes, until the box unloads. Disable only changes the
 * flag and leaves boxes that are already set up unchanged.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Toolbox;
using System.Activities.Presentation.View;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.RegularExpressionTextBox {
  class RegularExpressionTextBoxLookAndFeel : IExpressionTextBoxLookAndFeel {
    /// <summary>
    /// Prefixes matched against the bound property's default editor; a match leaves that box
    /// untouched.
    /// </summary>
    readonly string[] DisallowedEditorPrefixes = { "System.Activities.Presentation.DesignObjectWrapperDynamicPropertyEditor" };

    /// <summary>
    /// Descriptor used to get value-changed notifications for the OwnerActivity dependency property
    /// on individual text boxes.
    /// </summary>
    static readonly DependencyPropertyDescriptor OwnerPropertyDescriptor = DependencyPropertyDescriptor.FromName("OwnerActivity", typeof(System.Activities.Presentation.View.ExpressionTextBox), typeof(System.Activities.Presentation.View.ExpressionTextBox));

    private readonly IDispatcherService _dispatcher;
    private readonly ICustomExpressionTextBoxComponentProvider _provider;

    private bool _isInUse;

    public RegularExpressionTextBoxLookAndFeel ( IDispatcherService dispatcher, ICustomExpressionTextBoxComponentProvider provider ) {
      EventManager.RegisterClassHandler(typeof(System.Activities.Presentation.View.ExpressionTextBox), FrameworkElement.LoadedEvent, new RoutedEventHandler(OnEditorLoaded));
      _dispatcher = dispatcher;
      _provider = provider;
    }

    public void Disable () {
      _isInUse = false;
    }

    public void Enable () {
      _isInUse = true;
    }

    void OnEditorLoaded ( object sender, RoutedEventArgs e ) {
      if ( !_isInUse )
        return;

      var expressionTextBox = sender as System.Activities.Presentation.View.ExpressionTextBox;
      if ( expressionTextBox == null )
        return;

      // We need to postpone the setup operation because RegularExpressionTextBoxView.ApplyTo will change the state of the innerdatatextbox.
      // As soon as the templates are loaded, he will queue the focus state change. This will mess up our clearing of the innerdata state when focusing.
      _dispatcher.BeginInvoke(() => { SetupEditor(expressionTextBox); });
    }

    void SetupEditor ( System.Activities.Presentation.View.ExpressionTextBox expressionTextBox ) {
      //If current editor is unlocked, no need to process it again
      if ( RegularExpressionTextBoxView.IsAppliedTo(expressionTextBox) )
        return;

      var der = ExpressionTextBoxUtils.GetBindedProperty(expressionTextBox);
      if ( der == null )
        return;

      if ( der.IsDefaultEditorForPropertyInList(DisallowedEditorPrefixes) )
        return;

      // In edit mode the view is not applied, but the listeners below are still attached, so a
      // later OwnerActivity change runs setup again.
      if ( !ExpressionTextBoxUtils.IsInEditMode(expressionTextBox) ) {
        RegularExpressionTextBoxView.ApplyTo(expressionTextBox, _provider);
      }

      // Removing before adding keeps one subscription per box, since setup can run many times for
      // the same box.
      OwnerPropertyDescriptor.RemoveValueChanged(expressionTextBox, OwnerActivityChanged);
      OwnerPropertyDescriptor.AddValueChanged(expressionTextBox, OwnerActivityChanged);

      expressionTextBox.Unloaded -= ExpressionTextBox_Unloaded;
      expressionTextBox.Unloaded += ExpressionTextBox_Unloaded;
    }

    private void OwnerActivityChanged ( object sender, EventArgs args ) {
      if ( sender is System.Activities.Presentation.View.ExpressionTextBox expressionTextBox ) {
        SetupEditor(expressionTextBox);
      }
    }

    /// <summary>
    /// Both subscriptions are dropped on unload; if the box loads again, OnEditorLoaded runs setup
    /// and adds them back.
    /// </summary>
    private void ExpressionTextBox_Unloaded ( object sender, RoutedEventArgs e ) {
      if ( sender is System.Activities.Presentation.View.ExpressionTextBox expressionTextBox ) {
        expressionTextBox.Unloaded -= ExpressionTextBox_Unloaded;
        OwnerPropertyDescriptor.RemoveValueChanged(expressionTextBox, OwnerActivityChanged);
      }
    }
  }
}
