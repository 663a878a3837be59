/*
 * Represents the source side of one matching entry. It wraps the source schema element of a
 * SchemaMatchingElement and exposes that element's key, display text, one-line value and the
 * date-format and transformation child view models for binding. Every element swap goes through
 * ChangeElement. That method unhighlights the old source through the owning entry, swaps the
 * element, raises notifications, writes the new element back to the shared SchemaMatchingElement,
 * highlights it and tells the schema matching view model that source elements changed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels
{
    internal class BaseSourceEntryViewModel : BaseViewModel
    {
        protected readonly SchemaMatchingElement _matchingElement;
        protected readonly SchemaMatchingViewModel _schemaMatchingViewModel;
        protected readonly MatchingEntryViewModel _matchingEntryViewModel;
        private bool _isLoading;
        private SourceDateFormatsViewModel _dateFormatsViewModel;
        private TransformationsViewModel _transformationsViewModel;
        private string _simpleDisplayKey;
        private string _oneLineValue;
        private bool _valueHasEllipsis;

        /// <summary>
        /// Element must be set before InitViewModels, because the child view models are built from
        /// it. InitViewModels also reads the entry's target element and destination date format,
        /// which MatchingEntryViewModel creates before constructing this object.
        /// </summary>
        protected BaseSourceEntryViewModel(
            SchemaMatchingElement matchingElement,
            MatchingEntryViewModel matchingEntryViewModel,
            SchemaMatchingViewModel schemaMatchingViewModel)
        {
            _matchingElement = matchingElement;
            _matchingEntryViewModel = matchingEntryViewModel;
            _schemaMatchingViewModel = schemaMatchingViewModel;

            Element = matchingElement.SourceElement;

            InitViewModels();

            SimpleDisplayKey = Element?.GetDisplayName(schemaMatchingViewModel.EnableDebugMode);

            ComputeOneLineValue();
        }

        public ISchemaElement Element { get; protected set; }

        public bool HasElement => Element != null;

        public bool HasValue => !Value.IsNullOrEmpty();

        /// <summary>
        /// An entry without an element reports int.MaxValue, so it comes after every real element
        /// when ordered ascending by Index.
        /// </summary>
        public int Index => Element?.Index ?? int.MaxValue;

        public string Key => Element?.GetIdentifier();

        public string SimpleDisplayKey
        {
            get => _simpleDisplayKey;
            // DisplayKey is derived from this value, so its change is raised here as well.
            set
            {
                if (SetIfChanged(value, ref _simpleDisplayKey))
                {
                    OnPropertyChanged(nameof(DisplayKey));
                }
            }
        }

        /// <summary>
        /// For example "Name" gives "Name: ". A null key gives ": " because concatenating null
        /// yields an empty string.
        /// </summary>
        public string DisplayKey => SimpleDisplayKey + ": ";
        public string Value => Element?.Value;

        public string OneLineValue
        {
            get => _oneLineValue;
            set => SetIfChanged(value, ref _oneLineValue);
        }

        public bool ValueHasEllipsis
        {
            get => _valueHasEllipsis;
            set => SetIfChanged(value, ref _valueHasEllipsis);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetIfChanged(value, ref _isLoading);
        }

        public SourceDateFormatsViewModel DateFormatsViewModel
        {
            get => _dateFormatsViewModel;
            private set => SetIfChanged(value, ref _dateFormatsViewModel);
        }

        public TransformationsViewModel TransformationsViewModel
        {
            get => _transformationsViewModel;
            private set => SetIfChanged(value, ref _transformationsViewModel);
        }

        public virtual bool IsCurrentKeyModified => false;
        public virtual bool CanEditSource => false;

        public virtual void ResetKey()
        {
        }

        public virtual string GetNewKey() => Key;

        public virtual string GetQuery() => Element?.GetQuery();

        /// <summary>
        /// IsLoading brackets the awaited refresh. If the refresh throws, IsLoading stays true and
        /// SourceElementsChanged is not called.
        /// </summary>
        public async Task RefreshTransformationAsync(SchemaElementTransformation elementTransformation)
        {
            IsLoading = true;
            await _schemaMatchingViewModel.RefreshTransformationAsync(elementTransformation);
            IsLoading = false;
            _schemaMatchingViewModel.SourceElementsChanged();
        }

        /// <summary>
        /// Keeps the existing child view models and points them at the new element, whereas
        /// ReplaceElement rebuilds them. The transformations button is hidden whenever date
        /// patterns exist, the same rule InitViewModels applies.
        /// </summary>
        public virtual void UpdateElement(ISchemaElement element)
        {
            ChangeElement(element);

            DateFormatsViewModel.SetElement(Element);
            TransformationsViewModel.SetElement(Element);

            if (DateFormatsViewModel.DatePatterns?.Any() == true)
            {
                TransformationsViewModel.ShowTransformationsButton = false;
            }
        }

        /// <summary>
        /// The flag is not stored here. The base implementation only tells the schema matching view
        /// model that source elements changed.
        /// </summary>
        public virtual void SetIsPillEnabled(bool isEnabled) => _schemaMatchingViewModel.SourceElementsChanged();

        /// <summary>
        /// Case-insensitive substring match on the display key or the raw value. For example "nam"
        /// matches "Name". An empty filter matches any non-null key or value, since IndexOf of an
        /// empty string returns 0. A null filter makes IndexOf throw.
        /// </summary>
        public bool Filter(string filterExpression)
        {
            return (SimpleDisplayKey != null &&
                    SimpleDisplayKey.IndexOf(filterExpression, 0, System.StringComparison.OrdinalIgnoreCase) != -1)
                   || (Value != null &&
                       Value.IndexOf(filterExpression, 0, System.StringComparison.OrdinalIgnoreCase) != -1);
        }

        public virtual void ReplaceElement(ISchemaElement element)
        {
            ChangeElement(element);
            InitViewModels();
        }

        /// <summary>
        /// MatchingEntryViewModel.Filter uses this to keep an entry visible while its
        /// transformation is being edited.
        /// </summary>
        public virtual bool IsActive() => TransformationsViewModel?.IsEditingTransformation ?? false;

        /// <summary>
        /// The order matters. SourceChanging unhighlights the old element before it is replaced,
        /// and SourceChanged highlights the new one only after _matchingElement holds it. The
        /// one-line value is recomputed after the notifications because it reads the new Value.
        /// </summary>
        private void ChangeElement(ISchemaElement element)
        {
            _matchingEntryViewModel.SourceChanging();

            Element = element;

            SimpleDisplayKey = Element?.GetDisplayName(_schemaMatchingViewModel.EnableDebugMode);

            OnPropertyChanged(nameof(Key));
            OnPropertyChanged(nameof(DisplayKey));
            OnPropertyChanged(nameof(SimpleDisplayKey));
            OnPropertyChanged(nameof(Value));
            OnPropertyChanged(nameof(HasElement));

            ComputeOneLineValue();

            _matchingElement.SourceElement = Element;

            _matchingEntryViewModel.SourceChanged();
            _schemaMatchingViewModel.SourceElementsChanged();
        }

        /// <summary>
        /// Copies the text and ellipsis flag returned by GetFirstLine for the current Value into
        /// the bound properties.
        /// </summary>
        private void ComputeOneLineValue()
        {
            var valueTextInfo = Value.GetFirstLine(true, true);

            OneLineValue = valueTextInfo.Text;
            ValueHasEllipsis = valueTextInfo.HasEllipsis;
        }

        /// <summary>
        /// Both branches assign both child view models, so they are never null after construction.
        /// The null branch supplies element-less instances.
        /// </summary>
        private void InitViewModels()
        {
            if (HasElement)
            {
                DateFormatsViewModel = new SourceDateFormatsViewModel(Element, _matchingEntryViewModel.MatchingElement.TargetElement, _matchingEntryViewModel.GetDestinationDateFormat());
                TransformationsViewModel = new TransformationsViewModel(Element, this, _schemaMatchingViewModel);

                if (DateFormatsViewModel.DatePatterns?.Any() == true)
                {
                    TransformationsViewModel.ShowTransformationsButton = false;
                }
            }
            else
            {
                DateFormatsViewModel = new SourceDateFormatsViewModel(null, null, null);
                TransformationsViewModel = new TransformationsViewModel(null, this, _schemaMatchingViewModel);
            }
        }

    }
}
