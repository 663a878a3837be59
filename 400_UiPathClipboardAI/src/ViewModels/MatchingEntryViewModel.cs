/*
 * Pairs one destination (target) element with its source element. The destination view model is
 * built only when a target exists. The source view model is then chosen by whether the matching
 * type allows editing the source: structured when it does not, unstructured when it does.
 * Highlight, zoom and filter requests are forwarded to the shared schema matching view model. The
 * source view model calls SourceChanging and SourceChanged around each element swap to move the
 * highlight.
 */
using System.Collections.Generic;
using System.Windows.Input;
using UiPath.ClipboardAI.ViewModels.SchemaMatchingTypes;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels
{
    internal class MatchingEntryViewModel : BaseViewModel
    {
        private readonly SchemaMatchingElement _matchingElement;
        private readonly SchemaMatchingViewModel _schemaMatchingViewModel;
        private readonly IExceptionService _exceptionService;

        private bool _isEnabled;
        private bool _enableHighlight;
        private bool _isHighlighted;
        private bool _isInAddMode;

        public MatchingEntryViewModel(
            SchemaMatchingElement matchingElement,
            SchemaMatchingViewModel schemaMatchingViewModel,
            bool startingAddMode,
            IExceptionService exceptionService)
        {
            // Add mode comes from the schema matching view model. startingAddMode is passed only
            // to an unstructured source.
            IsInAddMode = schemaMatchingViewModel.InAddMode;
            _matchingElement = matchingElement;
            _schemaMatchingViewModel = schemaMatchingViewModel;
            _exceptionService = exceptionService;

            // Set through the field because the IsEnabled setter calls SourceEntryViewModel, which
            // does not exist yet at this point.
            _isEnabled = true;
            EnableHighlight = matchingElement.TargetElement.IsHighlightable();

            EnableDisableCommand = new Command(() => IsEnabled = !IsEnabled, null);

            // The destination is created before the source, because the source's constructor reads
            // GetDestinationDateFormat.
            if (matchingElement.TargetElement != null)
            {
                DestinationEntryViewModel = new StructuredDestinationEntryViewModel(matchingElement);
            }

            SourceEntryViewModel = GetSourceEntryViewModel(startingAddMode);
        }

        public bool IsInAddMode
        {
            get => _isInAddMode;
            set => SetIfChanged(value, ref _isInAddMode);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            // SetIsPillEnabled runs on every assignment, even when the value did not change.
            set
            {
                SetIfChanged(value, ref _isEnabled);
                SourceEntryViewModel.SetIsPillEnabled(_isEnabled);
            }
        }

        public bool IsHighlighted
        {
            get => _isHighlighted;
            set => SetIfChanged(value, ref _isHighlighted);
        }

        public bool EnableHighlight
        {
            get => _enableHighlight;
            set => SetIfChanged(value, ref _enableHighlight);
        }

        public ICommand EnableDisableCommand { get; }
        public MatchingEntriesGroup Group { get; set; }
        public BaseSourceEntryViewModel SourceEntryViewModel { get; }
        public StructuredDestinationEntryViewModel DestinationEntryViewModel { get; }
        public bool HasDestination => DestinationEntryViewModel != null;
        public SchemaMatchingElement MatchingElement => _matchingElement;
        public int SortIndex { get; set; }

        public ISchemaMatchingTypeViewModel SchemaMatchingTypeViewModel => _schemaMatchingViewModel.SchemaMatchingTypeViewModel;

        public void DisableAddMode()
        {
            IsInAddMode = false;
        }

        public string GetDestinationDateFormat()
        {
            return DestinationEntryViewModel?.DateFormat;
        }

        /// <summary>
        /// Pushes the chosen date format into the element. A source element carrying an error is
        /// then dropped from the match.
        /// </summary>
        public void Apply()
        {
            SourceEntryViewModel.DateFormatsViewModel?.SetElementDateFormat();

            if (MatchingElement?.SourceElement is { HasError: true })
            {
                MatchingElement.SourceElement = null;
            }
        }

        public void StartHighlight()
        {
            // Started without awaiting, so any failure is not observed here.
            _schemaMatchingViewModel.StartHighlightEntryAsync(this).DoNotAwait();
        }

        public void StopHighlight()
        {
            _schemaMatchingViewModel.StopHighlightEntry();
        }

        public void HighlightSource(bool isHighlighted)
        {
            _schemaMatchingViewModel.HighlightSource(SourceEntryViewModel.Element, isHighlighted);
        }

        public void ZoomInSource(bool isZoomed)
        {
            _schemaMatchingViewModel.ZoomInSource(SourceEntryViewModel.Element, isZoomed);
        }

        public void SourceChanging()
        {
            HighlightSource(false);
        }

        public void SourceChanged()
        {
            HighlightSource(true);
        }

        /// <summary>
        /// The entry stays visible while in add mode, when the destination or source matches, or
        /// while a transformation is being edited. For example filter "abc" with no match and no
        /// editing hides it.
        /// </summary>
        public bool Filter(string filterExpression)
        {
            if (!IsInAddMode &&
                !(DestinationEntryViewModel?.Filter(filterExpression) ?? false) &&
                !SourceEntryViewModel.Filter(filterExpression) &&
                !SourceEntryViewModel.IsActive())
            {
                return false;
            }

            return true;
        }

        public bool HasAnySourceElementKeyIdentifier(ISet<string> elementIdentifiers)
        {
            return elementIdentifiers.Contains(SourceEntryViewModel.Element?.GetIdentifier());
        }

        /// <summary>
        /// Without destinations the source's display key names the entry. Otherwise the destination
        /// key does, which is null when no target exists.
        /// </summary>
        public override string ToString()
        {
            if (!SchemaMatchingTypeViewModel.HasDestination)
            {
                return SourceEntryViewModel.SimpleDisplayKey;
            }

            return DestinationEntryViewModel?.Key;
        }

        /// <summary>
        /// A non-editable source gets the structured view model with the exception service. An
        /// editable one gets the unstructured view model with startingAddMode.
        /// </summary>
        private BaseSourceEntryViewModel GetSourceEntryViewModel(bool startingAddMode)
        {
            return !_schemaMatchingViewModel.SchemaMatchingTypeViewModel.CanEditSource
                ? new StructuredSourceEntryViewModel(_matchingElement, this, _schemaMatchingViewModel, _exceptionService)
                : new UnstructuredSourceEntryViewModel(_matchingElement, this, _schemaMatchingViewModel, startingAddMode);
        }
    }
}
