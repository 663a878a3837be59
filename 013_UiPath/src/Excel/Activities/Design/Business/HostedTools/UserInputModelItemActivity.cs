using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Design.Models;
using UiPath.Shared.Activities.Services;

namespace UiPath.Excel.Activities.Design.Business.HostedTools;

/// <summary>
/// Holds either a literal Value or the Expression text. IsExpression tells which one is meaningful.
/// </summary>
internal class ValueOrExpression<T>
{
    public string Expression { get; set; }
    public T Value { get; set; }
    public bool IsExpression { get; set; }
    public bool IsEmpty { get; set; }
}

internal class UserInputModelItemActivity<T> : ModelItemActivity<T>
{
    public UserInputModelItemActivity(ModelItem parentModelItem, Language expressionLanguage) : base(parentModelItem, expressionLanguage)
    {
    }

    /// <summary>
    /// The override only forwards to base. It exists to attach these DropdownOptions metadata
    /// entries to Value.
    /// </summary>
    [MetadataInfo(Key = "DropdownOptions", Value = "ShowIterator")]
    [MetadataInfo(Key = "DropdownOptions", Value = "ShowUseSavedValues")]
    [MetadataInfo(Key = "DropdownOptions", Value = "ShowTools")]
    [MetadataInfo(Key = "DropdownOptions", Value = "ShowClear")]
    public override InArgument<T> Value { get => base.Value; set => base.Value = value; }
    public ValueOrExpression<T> GetValueOrExpression(ModelItem modelItem)
    {
        // The argument lookup may yield null, which leads to the empty branch below.
        var activity = ModelItemToArgument(modelItem)?.Expression;

        if (activity is Literal<T> value)
        {
            return new ValueOrExpression<T>
            {
                Value = value.Value,
                IsExpression = false,
                IsEmpty = false
            };
        }
        else
        {
            // Anything that is not a Literal<T> is treated as an expression. With no argument,
            // IsEmpty is true and Expression is null. A non-text expression also gives a null
            // Expression, but IsEmpty stays false.
            return new ValueOrExpression<T>
            {
                Expression = (activity as ITextExpression)?.ExpressionText,
                IsExpression = true,
                IsEmpty = activity == null
            };
        }
    }
}

internal class StringModelItemActivity : UserInputModelItemActivity<string>
{
    /// <summary>
    /// Without an explicit language, the expression language defaults to VisualBasic.
    /// </summary>
    public StringModelItemActivity(ModelItem parentModelItem, Language expressionLanguage = Language.VisualBasic) : base(parentModelItem, expressionLanguage)
    {
    }
}

internal class IntModelItemActivity : UserInputModelItemActivity<int>
{
    public IntModelItemActivity(ModelItem parentModelItem, Language expressionLanguage) : base(parentModelItem, expressionLanguage)
    {
    }
}

internal class SheetModelItemActivity : StringModelItemActivity
{
    public SheetModelItemActivity(ModelItem parentModelItem, Language expressionLanguage) : base(parentModelItem, expressionLanguage)
    {
    }

    /// <summary>
    /// Overridden again so the sheet variant carries the card option and limits autocomplete to
    /// sheet names.
    /// </summary>
    [MetadataInfo(Key = "DropdownOptions", Value = "ShowCard")]
    [MetadataInfo(Key = "ExcelAutoCompleteService:ShowSheetNamesOnly")]
    public override InArgument<string> Value { get => base.Value; set => base.Value = value; }
}

/// <summary>
/// Both setters raise PropertyChanged on every assignment, even when the value is unchanged.
/// </summary>
internal sealed class UserInputOption : INotifyPropertyChanged
{
    private bool _isSelected;

    public string Label
    {
        get => _label;

        set
        {
            _label = value;
            OnPropertyChanged();
        }
    }

    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public UserInputType Type { get; set; }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            OnPropertyChanged();
        }
    }

    private string _label;

    public event PropertyChangedEventHandler PropertyChanged;
}
