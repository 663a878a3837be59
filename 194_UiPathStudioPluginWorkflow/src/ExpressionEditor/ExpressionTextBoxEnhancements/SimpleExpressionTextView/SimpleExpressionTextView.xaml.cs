/*
 * Shows a one-line preview of an expression, either as a rich document or as plain text, and shows
 * an ellipsis marker when the content is wider than the control. Changes to the text or the
 * document recompute the marker. On load the view model is reattached. If the control sits inside
 * the property inspector, found by walking at most 50 visual parents, the plain preview is forced
 * and the height is limited. On unload the view model is disposed.
 */
using System;
using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.AdvancedExpressionPreview;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.SimpleExpressionTextView {
  public partial class SimpleExpressionTextView : EnhancedExpressionEditorControl {
    private const int MaxPropertyInspectorParentLookup = 50;

    public SimpleExpressionTextView ( ISimpleExpressionTextViewModel viewModel ) : base () {
      DataContext = viewModel;
      InitializeComponent();
      // A very large width keeps the rich preview from wrapping, so the end of long content lies
      // past the control's width, and UpdateView measures that overflow.
      RichPreview.Width = Double.MaxValue / 2;
      DataObject.AddCopyingHandler(RichPreview, OnCopy);
      this.Loaded += OnLoaded;
      this.Unloaded += OnUnloaded;

      RichPreview.DocumentChanged += RichPreview_DocumentChanged;
      SimplePreview.TextChanged += SimplePreview_TextChanged;
    }

    private void SimplePreview_TextChanged ( object sender, TextChangedEventArgs e ) {
      UpdateView();
    }

    private void RichPreview_DocumentChanged ( object sender, FlowDocument e ) {
      UpdateView();
    }

    private void OnLoaded ( object sender, RoutedEventArgs e ) {
      (this.DataContext as SimpleExpressionTextViewModel)?.Reattach();
      DependencyObject d = sender as DependencyObject;
      int maxLoops = 0;
      // The counter is incremented before it is compared, so GetParent is called at most
      // MaxPropertyInspectorParentLookup times.
      while ( ++maxLoops <= MaxPropertyInspectorParentLookup && ( d = System.Windows.Media.VisualTreeHelper.GetParent(d) ) != null ) {
        // The inspector type is matched by its full name string, not by a type reference.
        if ( d.GetType().FullName == "System.Activities.Presentation.Internal.PropertyEditing.PropertyInspector" ) {
          var vm = this.DataContext as SimpleExpressionTextViewModel;
          if ( vm != null ) {
            // Forcing the simple preview makes RichPreview return null; the early return skips
            // UpdateView on this load.
            vm.ForceSimplePreview = true;
            this.MaxHeight = 18;
            return;
          }
        }
      }

      UpdateView();
    }

    private void UpdateView () {
      EllipsisMarker.Visibility = Visibility.Collapsed;
      // The marker is collapsed first, so it stays hidden when the control is narrower than the
      // marker itself.
      if ( EllipsisMarker.ActualWidth > this.ActualWidth ) return; // No room for ellipsis, so just go ahead and not show the marker
      var dataContext = (DataContext as SimpleExpressionTextViewModel);
      if ( dataContext != null ) {
        var richPreview = dataContext.RichPreview;
        if ( richPreview != null && !dataContext.ForceSimplePreview ) {
          // The content is long when the right edge of its last character lies beyond the control;
          // for example, an end at 320 px in a 300 px control shows the marker.
          bool isLong = ( richPreview.ContentEnd.GetCharacterRect(LogicalDirection.Forward).BottomRight.X > this.ActualWidth );

          EllipsisMarker.Visibility = isLong ? Visibility.Visible : Visibility.Collapsed;
        } else {
          // The plain text is measured with SimplePreview's own font settings, so the width
          // matches what is drawn.
          bool isLong = CalculateSimplePreviewTextWidth() > this.ActualWidth;

          EllipsisMarker.Visibility = isLong ? Visibility.Visible : Visibility.Collapsed;
        }
      }
    }

    private double CalculateSimplePreviewTextWidth () {
      if ( string.IsNullOrEmpty(this.SimplePreview.Text) ) return 0.0;
      var formattedText = new FormattedText(
        this.SimplePreview.Text,
        System.Globalization.CultureInfo.CurrentCulture,
        FlowDirection.LeftToRight,
        new Typeface(this.SimplePreview.FontFamily, this.SimplePreview.FontStyle, this.SimplePreview.FontWeight, this.SimplePreview.FontStretch),
        this.SimplePreview.FontSize,
        Brushes.Black,
        new NumberSubstitution(),
        TextFormattingMode.Display);
      return formattedText.Width;
    }

    /// <summary>
    /// The view model is disposed on unload so its model-item event handlers do not keep it alive;
    /// OnLoaded adds them back when the view is shown again.
    /// </summary>
    private void OnUnloaded ( object sender, RoutedEventArgs e ) {
      (this.DataContext as IDisposable)?.Dispose();
    }

    protected void OnCopy ( object o, DataObjectCopyingEventArgs e ) {
      // Copying from the rich preview goes through the helper, which receives the current
      // selection bounds.
      ContentElementHelper.HandleUserFacingCopyEvent(e, RichPreview.Selection.Start, RichPreview.Selection.End);
    }
  }
}
