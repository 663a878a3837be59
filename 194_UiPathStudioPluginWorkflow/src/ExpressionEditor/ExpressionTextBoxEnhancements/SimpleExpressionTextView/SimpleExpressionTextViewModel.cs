/*
 * Produces the preview text, the optional rich document and the icon for one textual expression
 * editor. It listens to the owner activity's property changes, and also to the expression's
 * ExpressionText when the expression is an ITextExpression; either event rebuilds the preview.
 * With no expression it shows hint text. That hint carries a required-field error when the bound
 * property is a required argument outside an overload group. Dispose detaches the listeners, and
 * Reattach restores them and refreshes.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.Model;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.AdvancedExpressionPreview;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.SimpleExpressionTextView {
  public class SimpleExpressionTextViewModel : NotifyPropertyChangedImpl, ISimpleExpressionTextViewModel, IDisposable {
    private ModelItem _ownerActivity;
    private TextualExpressionEditor _underlyingEditor;
    private ExpressionText _expressionText;
    private FlowDocument _richPreview;
    private string _iconBrushUri;

    public ExpressionText ExpressionText {
      get {
        // Built lazily, on the first read after construction.
        if ( _expressionText == null ) {
          UpdateText();
        }
        return _expressionText;
      }
      private set {
        _expressionText = value;
        OnPropertyChanged();
      }
    }

    private bool _forceSimplePreview;
    public bool ForceSimplePreview {
      get { return _forceSimplePreview; }
      set {
        _forceSimplePreview = value;
        OnPropertyChanged();
        // Raised for RichPreview too, because its getter depends on this flag.
        OnPropertyChanged("RichPreview");
      }
    }

    public FlowDocument RichPreview {
      // The stored document is hidden, not cleared, so turning the flag off shows it again.
      get { return _forceSimplePreview ? null : _richPreview; }
      private set {
        _richPreview = value;
        OnPropertyChanged();
      }
    }


    public string IconBrushUri {
      get { return _iconBrushUri; }
      set {
        _iconBrushUri = value;
        OnPropertyChanged();
      }
    }

    public SimpleExpressionTextViewModel ( TextualExpressionEditor editor ) {
      _underlyingEditor = editor ?? throw new ArgumentNullException(nameof(editor));
      // The owner is required here; it is the activity whose PropertyChanged is subscribed and
      // whose scope provides the variable context.
      _ownerActivity = editor.OwnerActivity ?? throw new NullReferenceException("editor.OwnerActivity");
      _ownerActivity.PropertyChanged += OwnerActivityPropertyChanged;
      UpdateCachedProperty();
      UpdateReferenceToExpression();
    }

    /// <summary>
    /// Virtual builder for the preview; the default uses the ITextExpression text, or else
    /// ToString, and sets no icon. Only RichExpressionPreview results set a document.
    /// </summary>
    protected virtual ExpressionPreview GetTextRepresentationAndIconBrushName ( ModelItem value, System.Collections.Generic.IReadOnlyDictionary<string, Type> context ) {
      var expression = value?.GetCurrentValue();
      return new SimpleExpressionPreview() {
        Preview = (expression as ITextExpression)?.ExpressionText ?? expression?.ToString(),
        IconBrushUri = null
      };
    }

    private void UpdateText () {
      var expression = _underlyingEditor?.Expression;
      if ( expression != null ) {
        var context = ModelItemHelper.GetInScopeVariableContext(_ownerActivity);
        var preview = GetTextRepresentationAndIconBrushName(expression, context);

        IconBrushUri = preview.IconBrushUri;
        this.ExpressionText = new ExpressionText(
            preview.Preview,
            TextRenderingMode.ExpressionText,
            ExpressionTextBoxUtils.GetValidationError(_underlyingEditor));

        if ( preview is RichExpressionPreview richPreview ) {
          RichPreview = richPreview.RichPreview;
          return;
        }
        RichPreview = null;
        return;
      } else {
        //HintText shown
        if ( _oldProperty?.GetPropertyAttributes<RequiredArgumentAttribute>().FirstOrDefault() != null ) {
          //When expression text is empty, we should check if the argument is required.
          if ( _oldProperty?.GetPropertyAttributes<OverloadGroupAttribute>().FirstOrDefault() == null ) {
            //If all Arguments are "Required" but the user haven't completed yet the expression text or assigned a value to the argument.
            this.ExpressionText = new ExpressionText(_underlyingEditor.HintText, TextRenderingMode.HintText, strings.RequiredField_ErrorMessage);
            IconBrushUri = null;
            RichPreview = null;
            return;
          }
        }
      }
      // Reached when there is no expression and no required-argument error applies: plain hint
      // text with no error.
      this.ExpressionText = new ExpressionText(_underlyingEditor.HintText, TextRenderingMode.HintText, null);
      IconBrushUri = null;
      RichPreview = null;
    }

    private void UpdateReferenceToExpression () {
      if ( _currentTextExpressionModelItem != null )
        _currentTextExpressionModelItem.PropertyChanged -= CurrentTextExpressionModelItem_PropertyChanged;

      var newModelItem = _underlyingEditor?.Expression;
      // Only ITextExpression items are watched for ExpressionText changes; other values refresh
      // only through owner activity changes.
      if ( newModelItem != null && typeof(ITextExpression).IsAssignableFrom(newModelItem.ItemType) ) {
        _currentTextExpressionModelItem = newModelItem;
        _currentTextExpressionModelItem.PropertyChanged += CurrentTextExpressionModelItem_PropertyChanged;
      }
    }

    private ModelItem _currentTextExpressionModelItem;

    private void CurrentTextExpressionModelItem_PropertyChanged ( object sender, PropertyChangedEventArgs e ) {
      if ( e.PropertyName == "ExpressionText" ) {
        UpdateText();
      }
    }

    private ModelItem _oldOwnerActivity;
    private string _oldPathToArgument;
    private ModelProperty _oldProperty;

    private void UpdateCachedProperty () {
      // This object should be valid always, except in edit mode
      if ( _oldOwnerActivity != _underlyingEditor.OwnerActivity || _oldPathToArgument != _underlyingEditor.PathToArgument ) {
        _oldOwnerActivity = _underlyingEditor.OwnerActivity;
        _oldPathToArgument = _underlyingEditor.PathToArgument;

        var parentETB = ExpressionTextBoxUtils.GetParentETB(_underlyingEditor);
        _oldProperty = ExpressionTextBoxUtils.GetBindedProperty(parentETB);
      }
    }

    private void OwnerActivityPropertyChanged ( object sender, PropertyChangedEventArgs e ) {
      UpdateCachedProperty();
      // With no known bound property every owner change refreshes; otherwise only a change to that
      // property's name does.
      if ( _oldProperty == null || _oldProperty.Name == e.PropertyName ) {
        UpdateReferenceToExpression();
        UpdateText();
      }
    }

    public void Dispose () {
      _ownerActivity.PropertyChanged -= OwnerActivityPropertyChanged;

      if ( _currentTextExpressionModelItem != null ) {
        _currentTextExpressionModelItem.PropertyChanged -= CurrentTextExpressionModelItem_PropertyChanged;
      }
      _disposed = true;
    }

    private bool _disposed;

    /// <summary>
    /// Undoes Dispose when the view is loaded again: the handlers are added back and the preview
    /// is refreshed for changes made meanwhile.
    /// </summary>
    public void Reattach () {
      // Does nothing unless Dispose ran, so a first Loaded does not subscribe the handlers a
      // second time.
      if ( !_disposed ) return;
      _disposed = false;
      _ownerActivity.PropertyChanged += OwnerActivityPropertyChanged;
      UpdateCachedProperty();
      UpdateReferenceToExpression();
      UpdateText();
    }
  }
}
