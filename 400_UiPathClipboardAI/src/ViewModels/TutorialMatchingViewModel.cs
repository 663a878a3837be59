/*
 * Runs an overlay tutorial on top of the schema mapper. InitMapperTutorial builds the mapper steps
 * for the matching type and drops those the tutorial manager already marks done. When steps
 * remain, it locks the mapper read-only and returns true. StartMapperTutorial must follow a true
 * result, because it reads the first step of that list. Next marks each step done and advances,
 * and Close saves progress through the manager. HelpCommand is wrapped so help can end a finished
 * tutorial first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Design.ViewModels;
using C = UiPath.Shared.Activities.Design.Command;

namespace UiPath.ClipboardAI.ViewModels
{
    internal class TutorialMatchingViewModel : BaseViewModel
    {
        private readonly ITutorialManager _tutorialManager;
        private readonly SchemaMatchingViewModel _schemaMatchingViewModel;

        private SchemaMatchingType _schemaMatchingType;
        private TutorialStep _step;
        private bool _isTutorialVisible;
        private TutorialStep[] _steps;
        private int _stepIndex;
        private ICommand _previousCommand;
        private ICommand _helpCommand;
        private ICommand _helpCommandInternal;

        public TutorialMatchingViewModel(SchemaMatchingViewModel schemaMatchingViewModel, ITutorialManager tutorialManager)
        {
            _schemaMatchingViewModel = schemaMatchingViewModel;
            _tutorialManager = tutorialManager;

            CloseCommand = new C(OnClose);
            _previousCommand = new C(OnPrevious);
            NextCommand = new C(OnNext);
            // The wrapper is what bindings receive. The command assigned from outside is kept in
            // _helpCommand and forwarded to by OnHelp.
            _helpCommandInternal = new Command<object>(OnHelp); // we need to store the previous HelpCommand to trigger it later
        }

        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// The getter always returns the internal wrapper. The setter only stores the assigned
        /// command.
        /// </summary>
        public ICommand HelpCommand // overridden
        {
            get => _helpCommandInternal;
            set => SetIfChanged(ref _helpCommand, value);
        }

        /// <summary>
        /// Null on the first step, so a control bound to it has no command. The Step setter raises
        /// its change.
        /// </summary>
        public ICommand PreviousCommand => _stepIndex == 0 ? null : _previousCommand;
        public ICommand NextCommand { get; }

        public bool IsTutorialVisible
        {
            // Hidden whenever the tutorial manager is disabled, whatever the stored flag says.
            get => _tutorialManager.Enabled && _isTutorialVisible;
            set => SetIfChanged(ref _isTutorialVisible, value);
        }

        public TutorialStep Step
        {
            get => _step;
            set
            {
                if (!SetIfChanged(ref _step, value)) return;
                NotifyPropertyChanged(nameof(PreviousCommand));
                NotifyPropertyChanged(nameof(IsSourceStep));
            }
        }
        public bool IsSourceStep => _step == TutorialStep.MapperSource || _step == TutorialStep.MapperQuery;

        /// <summary>
        /// Re-raises Step without changing it, so bindings re-read the current step.
        /// </summary>
        internal void RefreshStep()
        {
            NotifyPropertyChanged(nameof(Step));
        }

        public bool InitMapperTutorial(SchemaMatchingType schemaMatchingType, bool hasError, bool hasExtractors)
        {
            if (!_tutorialManager.Enabled) return false;

            _schemaMatchingType = schemaMatchingType;
            var steps = GetMapperSteps(schemaMatchingType, hasError, hasExtractors);
            // For example, the list MapperIntro, MapperQuery with MapperIntro already done leaves
            // only MapperQuery.
            _steps = steps.Where(s => !_tutorialManager.IsStepDone(s)).ToArray();
            var inTutorial = _steps.Length != 0;
            _schemaMatchingViewModel.IsReadonly = inTutorial;

            return inTutorial;
        }
        public void StartMapperTutorial()
        {
            StartTutorialInternal();
        }
        public void StartExtractorsTutorial()
        {
            // Runs only when the manager is enabled and asks for extractors to be explained. It
            // uses a single-step list.
            if (!_tutorialManager.ExplainExtractors || !_tutorialManager.Enabled) return;

            _steps = GetExtractorsSteps().ToArray();
            StartTutorialInternal();
        }

        /// <summary>
        /// Progress is saved fire-and-forget before deciding. A finished tutorial is hidden and the
        /// mapper unlocked. An unfinished one moves to the Skip step and stays visible, so the next
        /// close, now complete, hides it.
        /// </summary>
        private void OnClose()
        {
            // not complete - close without marking done (or until next version), finish moves to _step = Skip when not complete
            _tutorialManager.SaveTutorialAsync(_step, _steps).DoNotAwait();
            
            if (IsComplete())
            {
                StopTutorialInternal();
            }
            else
            {
                Step = TutorialStep.Skip;
            }
        }

        /// <summary>
        /// A finished tutorial is closed first. The stored help command then always runs, when one
        /// was assigned.
        /// </summary>
        private void OnHelp(object parameter)
        {
            if (IsComplete())
            {
                OnClose();
            }
            _helpCommand?.Execute(parameter);
        }

        /// <summary>
        /// True on Skip or on the last index. With three steps, that is index 2.
        /// </summary>
        private bool IsComplete()
        {
            return _step == TutorialStep.Skip || _stepIndex == _steps.Length - 1;
        }

        private void OnPrevious()
        {
            if (_stepIndex == 0) return;
            Step = _steps[--_stepIndex];
        }
        private void OnNext()
        {
            // The current step is recorded as done before checking whether it was the last.
            _tutorialManager.SetStepDone(Step);
            if (IsComplete()) // done
            {
                OnClose();
            }
            else
            {
                Step = _steps[++_stepIndex];
            }
        }

        /// <summary>
        /// Example traces. StructuredToStructured without error gives MapperIntro, MapperSource.
        /// The same type with an error gives no mapper steps. UnstructuredToStructured gives
        /// MapperIntro, MapperQuery. The third branch reads the field, which InitMapperTutorial
        /// assigns from the same argument just before this call. Extractors append
        /// MapperExtractors.
        /// </summary>
        private IEnumerable<TutorialStep> GetMapperSteps(SchemaMatchingType schemaMatchingType, bool hasError, bool hasExtractors)
        {
            var isS2S = !hasError && schemaMatchingType == SchemaMatchingType.StructuredToStructured;
            if (isS2S || schemaMatchingType == SchemaMatchingType.UnstructuredToStructured)
            {
                yield return TutorialStep.MapperIntro;
            }
            if (isS2S)
            {
                yield return TutorialStep.MapperSource;
            }
            else if (schemaMatchingType == SchemaMatchingType.UnstructuredToStructured)
            {
                yield return TutorialStep.MapperQuery;
            }
            else if (_schemaMatchingType == SchemaMatchingType.UnstructuredToUnstructured)
            {
                yield return TutorialStep.MapperQueryU;
            }
            if (hasExtractors)
            {
                yield return TutorialStep.MapperExtractors;
            }
        }
        private IEnumerable<TutorialStep> GetExtractorsSteps()
        {
            yield return TutorialStep.ExtractorsIntro;
        }

        /// <summary>
        /// Restarts at index 0, shows the first step, then shows the overlay and locks the mapper
        /// together.
        /// </summary>
        private void StartTutorialInternal()
        {
            _stepIndex = 0;
            Step = _steps[0];
            IsTutorialVisible = _schemaMatchingViewModel.IsReadonly = true;
        }

        /// <summary>
        /// Hides the overlay and unlocks the mapper together.
        /// </summary>
        private void StopTutorialInternal()
        {
            IsTutorialVisible = _schemaMatchingViewModel.IsReadonly = false;
        }
    }
}
