/*
 * Declares the bindable inputs of one key/value row in a drop-down entry. Its strings are the key,
 * the value, the value before and after transformation, and an error message. Its flags cover
 * loading, key highlighting, element presence and transformation, and it also holds the owning
 * DropDownEntryViewModel. Each CLR property only wraps GetValue/SetValue on its registered
 * dependency property, so bindings and styles that set the dependency property skip the wrappers.
 * No property here has a change callback or validation.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.ClipboardAI.ViewModels;

namespace UiPath.ClipboardAI.Controls.SchemaMatching;

internal partial class DropDownEntryKeyValueRowControl
{
    /// <summary>
    /// Registered without metadata, so Key is null until bound; the same holds for the other string
    /// properties.
    /// </summary>
    public static readonly DependencyProperty KeyProperty = DependencyProperty.Register(
        nameof(Key),
        typeof(string),
        typeof(DropDownEntryKeyValueRowControl));

    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
        nameof(Value),
        typeof(string),
        typeof(DropDownEntryKeyValueRowControl));

    public static readonly DependencyProperty ValueBeforeTransformationProperty = DependencyProperty.Register(
        nameof(ValueBeforeTransformation),
        typeof(string),
        typeof(DropDownEntryKeyValueRowControl));

    public static readonly DependencyProperty TransformedValueProperty = DependencyProperty.Register(
        nameof(TransformedValue),
        typeof(string),
        typeof(DropDownEntryKeyValueRowControl));

    public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register(
        nameof(ErrorMessage),
        typeof(string),
        typeof(DropDownEntryKeyValueRowControl));

    /// <summary>
    /// IsLoading and the other bool properties registered without metadata default to false.
    /// </summary>
    public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register(
        nameof(IsLoading),
        typeof(bool),
        typeof(DropDownEntryKeyValueRowControl));

    public static readonly DependencyProperty IsHighlightedKeyProperty = DependencyProperty.Register(
        nameof(IsHighlightedKey),
        typeof(bool),
        typeof(DropDownEntryKeyValueRowControl));

    /// <summary>
    /// HasElement is the only property registered with an explicit default, true, so a row that
    /// never binds it reads true, not false.
    /// </summary>
    public static readonly DependencyProperty HasElementProperty = DependencyProperty.Register(
        nameof(HasElement),
        typeof(bool),
        typeof(DropDownEntryKeyValueRowControl),
        new PropertyMetadata(true));

    public static readonly DependencyProperty HasTransformationProperty = DependencyProperty.Register(
        nameof(HasTransformation),
        typeof(bool),
        typeof(DropDownEntryKeyValueRowControl));

    /// <summary>
    /// Registering with the DropDownEntryViewModel type means WPF rejects a value of any other type
    /// when it is set.
    /// </summary>
    public static readonly DependencyProperty EntryProperty = DependencyProperty.Register(
        nameof(Entry),
        typeof(DropDownEntryViewModel),
        typeof(DropDownEntryKeyValueRowControl));

    public DropDownEntryKeyValueRowControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The getter casts to string, and a null default casts without error, so Key can be read
    /// before any binding is applied.
    /// </summary>
    public string Key
    {
        get => (string)GetValue(KeyProperty);
        set => SetValue(KeyProperty, value);
    }

    public string Value
    {
        get => (string)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public string ValueBeforeTransformation
    {
        get => (string)GetValue(ValueBeforeTransformationProperty);
        set => SetValue(ValueBeforeTransformationProperty, value);
    }

    public string TransformedValue
    {
        get => (string)GetValue(TransformedValueProperty);
        set => SetValue(TransformedValueProperty, value);
    }

    public string ErrorMessage
    {
        get => (string)GetValue(ErrorMessageProperty);
        set => SetValue(ErrorMessageProperty, value);
    }

    /// <summary>
    /// The unboxing cast works before binding, because a bool dependency property without metadata
    /// still holds false, not null.
    /// </summary>
    public bool IsLoading
    {
        get => (bool)GetValue(IsLoadingProperty);
        set => SetValue(IsLoadingProperty, value);
    }

    public bool IsHighlightedKey
    {
        get => (bool)GetValue(IsHighlightedKeyProperty);
        set => SetValue(IsHighlightedKeyProperty, value);
    }

    public bool HasElement
    {
        get => (bool)GetValue(HasElementProperty);
        set => SetValue(HasElementProperty, value);
    }

    public bool HasTransformation
    {
        get => (bool)GetValue(HasTransformationProperty);
        set => SetValue(HasTransformationProperty, value);
    }

    public DropDownEntryViewModel Entry
    {
        get => (DropDownEntryViewModel)GetValue(EntryProperty);
        set => SetValue(EntryProperty, value);
    }
}
