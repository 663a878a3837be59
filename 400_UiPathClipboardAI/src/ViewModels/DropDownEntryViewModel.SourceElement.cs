/*
 * Models one schema element shown as a drop-down entry. Whenever the element changes, the key,
 * query, display name, raw value and error are copied into bindable properties and a new column
 * view model is built. It also tracks the structured source entries assigned to it. IsAssigned is
 * true only while at least one of those sources has its pill enabled.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.ClipboardAI.Properties;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels
{
    internal class DropDownEntryViewModel : BaseViewModel
    {
        private ISchemaElement _element;
        private string _key;
        private string _displayKey;
        private string _value;
        private SchemaColumnViewModel _schemaColumnViewModel;
        private string _errorMessage;
        private string _query;

        /// <summary>
        /// A set, so adding the same source twice counts once and removing an unknown source does
        /// nothing.
        /// </summary>
        private readonly HashSet<IStructuredSourceEntryViewModel> _assignedSources = new();

        public DropDownEntryViewModel(ISchemaElement element, ISchemaMatchingViewModel schemaMatchingViewModel)
        {
            SchemaMatchingViewModel = schemaMatchingViewModel;
            Element = element;

            // Assigning null leaves _element at its default, so the setter's change check skips
            // OnElementChanged. Calling it here still initializes Value, ErrorMessage and
            // SchemaColumnViewModel.
            if (Element is null)
            {
                OnElementChanged();
            }
        }

        public virtual bool IsLoading => false;

        public SchemaColumnViewModel SchemaColumnViewModel
        {
            get => _schemaColumnViewModel;
            set => SetIfChanged(value, ref _schemaColumnViewModel);
        }

        public ISchemaElement Element
        {
            get => _element;
            protected set
            {
                if (!SetIfChanged(value, ref _element))
                {
                    return;
                }

                OnElementChanged();
            }
        }

        public bool HasError => !ErrorMessage.IsNullOrEmpty();

        public string ErrorMessage
        {
            get => _errorMessage;
            protected set
            {
                if (SetIfChanged(value, ref _errorMessage))
                {
                    OnPropertyChanged(nameof(HasError));
                }
            }
        }

        public string Query
        {
            get => _query;
            protected set => SetIfChanged(value, ref _query);
        }

        public string Key
        {
            get => _key;
            protected set => SetIfChanged(value, ref _key);
        }

        public string DisplayKey
        {
            get => _displayKey;
            protected set => SetIfChanged(value, ref _displayKey);
        }

        public string Value
        {
            get => _value;
            private set => SetIfChanged(value, ref _value);
        }

        /// <summary>
        /// Recomputed on every read from the sources' current pill state.
        /// </summary>
        public bool IsAssigned => _assignedSources.Any(s => s.IsPillEnabled);

        protected ISchemaMatchingViewModel SchemaMatchingViewModel { get; }

        public virtual void AssignSource(IStructuredSourceEntryViewModel source)
        {
            _assignedSources.Add(source);
            OnPropertyChanged(nameof(IsAssigned));
        }

        public void UnassignSource(IStructuredSourceEntryViewModel source)
        {
            _assignedSources.Remove(source);
            OnPropertyChanged(nameof(IsAssigned));
        }

        /// <summary>
        /// Must be called by sources when their pill state changes, because IsAssigned depends on
        /// each source's IsPillEnabled and this class does not observe it.
        /// </summary>
        public void NotifyAssignedSourceIsEnableChanged() => OnPropertyChanged(nameof(IsAssigned));

        public void RefreshColumn() => SchemaColumnViewModel = new SchemaColumnViewModel(Element);
        public string AutomationHelpText => GetAutomationHelpText();

        public void HighlightSource(bool isHighlighted) => SchemaMatchingViewModel.HighlightSource(Element, isHighlighted);

        public override string ToString() => AutomationHelpText;

        /// <summary>
        /// Uses the Empty resource when there is no element or its value is empty. Multi-row table
        /// columns replace the value with the header and the joined values. An element error
        /// replaces the value entirely, for example "Total: 42" becomes "Total: &lt;error&gt;".
        /// _schemaColumnViewModel is not null-checked because OnElementChanged always assigns it
        /// during construction.
        /// </summary>
        protected virtual string GetAutomationHelpText()
        {
            var valueString = Element?.Value.IsNullOrEmpty() != false
                ? UiPath_ClipboardAI.Empty
                : Element.Value;

            if (!_schemaColumnViewModel.TableIdentifier.IsNullOrEmpty() && _schemaColumnViewModel.RowsNo > 1)
            {
                valueString = $"{_schemaColumnViewModel.Header}\n{_schemaColumnViewModel.ToolTipJoinedValues}";
            }

            return Element is { HasError: true } ? $"{DisplayKey}: {Element.ErrorMessage}" : $"{DisplayKey}: {valueString}";
        }

        /// <summary>
        /// The null branch leaves Key, Query and DisplayKey untouched, which lets
        /// LoadingDropDownEntryViewModel set them after the base constructor. Value is taken from
        /// RawValue, while the help text reads Element.Value.
        /// </summary>
        private void OnElementChanged()
        {
            if (_element != null)
            {
                Key = _element.GetIdentifier();
                Query = _element.GetQuery();
                DisplayKey = _element.GetDisplayName(SchemaMatchingViewModel.EnableDebugMode) ?? "";
                Value = _element.RawValue;
                ErrorMessage = _element.ErrorMessage;
            }
            else
            {
                Value = string.Empty;
                ErrorMessage = string.Empty;
            }

            SchemaColumnViewModel = new SchemaColumnViewModel(Element);

            OnPropertyChanged(nameof(AutomationHelpText));
        }
    }
}
