/*
 * Keeps a panel's list of fix cards in step with the errors that the active-document error service
 * reports. Showing the panel reconciles the cards with the service's current errors. Error-added
 * and error-removed events run through the dispatcher service and change the list only while the
 * panel is visible. Each card comes from one of two factories, chosen by whether the error's file
 * is C#, and the panel listens to the card's expand and applied events until the card is removed
 * and disposed. Expanding one card collapses the rest, applying one invalidates the others, and
 * the message and a screen-reader notice follow whether any cards remain.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop.Accessibility;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.ViewModels
{
    internal sealed class WorkflowFixPanelViewModel : NotifyPropertyChangedImpl, IWorkflowFixPanelViewModel, IDisposable
    {
        /// <summary>
        /// Passed as the id of the screen-reader notification that is sent whenever the list
        /// becomes empty.
        /// </summary>
        private const string NoIssuesNotificationId = "980B1689-DDFD-4D7A-9EE8-F9F2CBEB42B0";

        private bool _disposedValue;
        private bool _isVisible;
        private string _message;

        /// <summary>
        /// Builds cards for errors whose file is not C#; the code-fix factory below handles C#
        /// files.
        /// </summary>
        private readonly Func<ErrorSource, IWorkflowFixCardViewModel> _suggestionViewModelFactory;
        private readonly Func<ErrorSource, ICodeFixCardViewModel> _codeFixCardViewModelFactory;
        private readonly IDispatcherService _dispatcherService;
        private readonly IActiveDocumentErrorService _activeDocumentErrorService;
        private readonly IScreenReaderService _screenReaderService;

        public bool IsVisible
        {
            get => _isVisible;
            // Only the change from hidden to visible loads suggestions, and hiding keeps the
            // current cards. Error events are ignored while hidden, so LoadSuggestions catches up
            // on changes missed in the meantime.
            set
            {
                if (_isVisible == value) return;

                _isVisible = value;
                if (_isVisible)
                {
                    LoadSuggestions();
                }
            }
        }

        public string Message
        {
            get => _message;
            set => SetIfChanged(value, ref _message);
        }

        public ObservableCollection<IFixCardViewModel> ErrorCards { get; set; } = new();

        public WorkflowFixPanelViewModel(
            Func<ErrorSource, IWorkflowFixCardViewModel> workflowFixCardViewModelFactory,
            Func<ErrorSource, ICodeFixCardViewModel> codeFixCardViewModelFactory,
            IDispatcherService dispatcherService, 
            IActiveDocumentErrorService errorsService, 
            IScreenReaderService screenReaderService)
        {
            _suggestionViewModelFactory = workflowFixCardViewModelFactory;
            _codeFixCardViewModelFactory = codeFixCardViewModelFactory;

            _dispatcherService = dispatcherService;
            _activeDocumentErrorService = errorsService;
            _screenReaderService = screenReaderService;

            _activeDocumentErrorService.ErrorsAdded += ErrorsService_ErrorsAdded;
            _activeDocumentErrorService.ErrorsRemoved += ErrorsService_ErrorsRemoved;
            _activeDocumentErrorService.ActiveDocumentChanged += ErrorsService_ActiveDocumentChanged;
            
            ErrorCards.CollectionChanged += Errors_CollectionChanged;

            // The message starts as the review text and switches to the no-errors text only after
            // the first change to ErrorCards.
            _message = LocalizationResources.Resources.WorkflowFix_ReviewErrorsMessage;
        }

        private void ErrorsService_ActiveDocumentChanged(object sender, EventArgs e)
        {
            // Switching documents drops every card, visible or not; LoadSuggestions rebuilds the
            // list when the panel is next shown.
            RemoveAllErrorCards();
        }

        private void Errors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Message = ErrorCards.Count > 0
                ? LocalizationResources.Resources.WorkflowFix_ReviewErrorsMessage
                : LocalizationResources.Resources.WorkflowFix_NoErrorsMessage;
            
            // Runs on every change that leaves the list empty, including the Clear done when the
            // active document changes.
            if (ErrorCards.Count == 0) 
                _screenReaderService.SendNotification(LocalizationResources.Resources.WorkflowFix_NoErrorsMessage,
                    ScreenReaderNotificationPriority.Normal, NoIssuesNotificationId);
        }

        private void LoadSuggestions()
        {
            // Reconciles by set difference. With service errors {A, B} and cards for {B, C}, A
            // gets a new card, C's card is removed and B's card keeps its state. Unlike
            // ErrorsService_ErrorsRemoved, this removes cards even when their suggestion was
            // applied.
            var errors = _activeDocumentErrorService.GetErrors().ToHashSet();
            var existingErrors = ErrorCards.Select(x => x.Error).ToHashSet();

            var errorsToAdd = errors.Except(existingErrors);
            var errorsToRemove = existingErrors.Except(errors);

            foreach (var error in errorsToAdd)
                AddErrorCard(error);

            foreach (var error in errorsToRemove)
            {
                var errorViewModel = ErrorCards.FirstOrDefault(x => x.Error.Equals(error));
                if (errorViewModel != null) RemoveErrorCard(errorViewModel);
            }

            if (ErrorCards.Count > 0)
            {
                // The first card is expanded only while every card is still NotLoaded, so this is
                // skipped once any suggestion state has moved on.
                if(ErrorCards.All(p => p.SuggestionState == SuggestionState.NotLoaded))
                    ErrorCards[0].IsExpanded = true;
            }
            
        }

        private void ErrorsService_ErrorsRemoved(object sender, IEnumerable<ErrorSource> e)
        {
            // Both error-service handlers do their work through the dispatcher and return early
            // while hidden, leaving LoadSuggestions to reconcile later.
            _dispatcherService.Invoke(() =>
            {
                if (!IsVisible)
                    return;

                foreach (var oldError in e)
                {
                    var errorViewModel = ErrorCards.FirstOrDefault(x => x.Error.Equals(oldError));
                    // Cards whose fix was applied or failed to apply stay after their error
                    // disappears; they are removed only when collapsed, in
                    // SuggestionViewModel_CardExpanded.
                    if (errorViewModel != null && !IsSuggestionApplied(errorViewModel.SuggestionState))
                        RemoveErrorCard(errorViewModel);
                }
            }, true);
        }

        private void ErrorsService_ErrorsAdded(object sender, IEnumerable<ErrorSource> e)
        {
            _dispatcherService.Invoke(() =>
            {
                if (!IsVisible)
                    return;

                foreach (var newError in e)
                {
                    // An error that already has a card is not added twice. If that card's fix was
                    // applied or failed, the error coming back resets it to Loaded.
                    var errorViewModel = ErrorCards.FirstOrDefault(x => x.Error.Equals(newError));
                    if (errorViewModel != null)
                    {
                        if (IsSuggestionApplied(errorViewModel.SuggestionState)) 
                            errorViewModel.SuggestionState = SuggestionState.Loaded;
                    }
                    else
                    {
                        AddErrorCard(newError);
                    }
                }
            }, true);
        }

        /// <summary>
        /// Applied and FailedToApply both count as a finished attempt: such cards survive error
        /// removal and are dropped on collapse.
        /// </summary>
        private bool IsSuggestionApplied(SuggestionState state) =>
            state == SuggestionState.Applied ||
            state == SuggestionState.FailedToApply;
        
        
        private void RemoveErrorCard(IFixCardViewModel errorViewModel)
        {
            // Both handlers that AddErrorCard attached are detached before disposing, so the panel
            // gets no later events from a removed card.
            errorViewModel.ExpandedStateChanged -= SuggestionViewModel_CardExpanded;
            errorViewModel.SuggestionApplied -= SuggestionViewModel_SuggestionApplied;
            errorViewModel.Dispose();
            ErrorCards.Remove(errorViewModel);
        }

        private void RemoveAllErrorCards()
        {
            ErrorCards.ForEach(x => x.ExpandedStateChanged -= SuggestionViewModel_CardExpanded);
            ErrorCards.ForEach(x => x.SuggestionApplied -= SuggestionViewModel_SuggestionApplied);
            ErrorCards.ForEach(x => x.Dispose());
            ErrorCards.Clear();
        }

        private void AddErrorCard(ErrorSource newError)
        {
            IFixCardViewModel card;

            // C# files get a code-fix card, and every other file gets a workflow fix card.
            if (newError.File.HasCSharpExtension())
                card = _codeFixCardViewModelFactory(newError);
            else
                card = _suggestionViewModelFactory(newError);

            card.ExpandedStateChanged += SuggestionViewModel_CardExpanded;
            card.SuggestionApplied += SuggestionViewModel_SuggestionApplied;
            ErrorCards.Add(card);
        }

        private void SuggestionViewModel_SuggestionApplied(object sender, EventArgs e)
        {
            // Applying one card's fix calls InvalidateSuggestion on every other card; the card
            // that applied it is matched by reference and skipped.
            if (sender is not IFixCardViewModel applyFromViewModel) return;
            
            foreach (var error in ErrorCards)
            {
                if(ReferenceEquals(error, applyFromViewModel)) continue;
                error.InvalidateSuggestion();
            }
        }
        
        private void SuggestionViewModel_CardExpanded(object sender, ExpandedStateChangedEventArgs e)
        {
            if (sender is not IFixCardViewModel expandedFromViewModel) return;
            
            // Expanding keeps at most one card open by collapsing all the others. Collapsing a
            // card whose fix was applied or failed removes it from the panel.
            if (e.IsExpanded)
            {
                CollapseCards(except: new[] { expandedFromViewModel });
            }
            else
            {
                if (IsSuggestionApplied(expandedFromViewModel.SuggestionState))
                    RemoveErrorCard(expandedFromViewModel);
            }
        }

        private void CollapseCards(IEnumerable<IFixCardViewModel> except)
        {
            // ToList takes a snapshot first. Setting IsExpanded may raise ExpandedStateChanged,
            // and that handler can remove an applied card from ErrorCards in the middle of the
            // loop.
            foreach (var errorViewModel in ErrorCards.Except(except).ToList())
            {
                errorViewModel.IsExpanded = false;
            }
        }
        
        private void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing. Disposing removes and disposes
            // every card before detaching the added and removed handlers.
            if (_disposedValue)
                return;

            if (disposing)
            {
                RemoveAllErrorCards();
                _activeDocumentErrorService.ErrorsAdded -= ErrorsService_ErrorsAdded;
                _activeDocumentErrorService.ErrorsRemoved -= ErrorsService_ErrorsRemoved;
            }

            _disposedValue = true;
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
