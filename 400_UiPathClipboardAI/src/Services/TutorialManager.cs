/*
 * Tracks which in-app tutorials the user has completed, decides whether to show them, and records
 * progress in user settings and telemetry. `Initialize` must run first: it reads the skip flag and
 * restores the completed mapper steps from settings into the in-memory list. `Run` shows the first
 * tutorial as a modal window, and `SaveTutorialAsync` records the step where it ended. The first
 * and extractors tutorials are stored as completion file-times. The mapper tutorial is stored as a
 * comma-separated list of step names. `Reset` zeroes all three settings and clears the in-memory
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.Windows.Tutorial;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

internal class TutorialManager : ITutorialManager
{
    private readonly IUserSettingsProvider _userSettingsProvider;
    private readonly IConfigService _configService;
    private readonly ITelemetryService _telemetryService;
    private readonly IOperationModeService _operationModeService;

    /// <summary>
    /// Set only from the command line in `Initialize`; when true, `Enabled` is false whatever the
    /// config says.
    /// </summary>
    private bool _skipTutorial;
    /// <summary>
    /// Completed steps from every tutorial, without duplicates because `SetStepDone` checks first;
    /// only the mapper ones are written back to settings, via `SerializeSteps`.
    /// </summary>
    private List<TutorialStep> _stepsDone = new List<TutorialStep>();

    public TutorialManager(
        IUserSettingsProvider userSettingsProvider,
        IConfigService configService,
        ITelemetryService telemetryService,
        IOperationModeService operationModeService)
    {
        _userSettingsProvider = userSettingsProvider;
        _configService = configService;
        _telemetryService = telemetryService;
        _operationModeService = operationModeService;
    }

    public event EventHandler Loaded;
    public bool Enabled => _configService.Get().Settings.EnableTutorial && !_operationModeService.IsUIDisabled && !_skipTutorial;
    /// <summary>
    /// A zero file-time means no completion was ever saved; `SaveTutorialAsync` stores the current
    /// UTC file-time, which is never zero, once the first tutorial ends.
    /// </summary>
    public bool ExplainApp => _userSettingsProvider.UserSettings.FirstTimeTutorial == 0;
    public bool ExplainExtractors => _userSettingsProvider.UserSettings.FirstTimeExtractorsTutorial == 0;

    public bool Reset()
    {
        if (_operationModeService.IsUIDisabled)
        {
            return false;
        }

        // If all three tutorials are still in their initial state there is nothing to reset, so
        // false is returned and no telemetry is sent.
        if (ExplainApp && _userSettingsProvider.UserSettings.FirstTimeMapperTutorialSteps == null && ExplainExtractors)
        {
            return false;
        }

        // Not awaited, so `true` is returned before the settings update and the reset telemetry
        // complete.
        ResetInternalAsync().DoNotAwait();
        return true;
    }

    public void Run()
    {
        if (_operationModeService.IsUIDisabled)
        {
            return;
        }

        if (!ExplainApp)
        {
            return;
        }

        ShowTutorial();
    }

    public void Initialize(ServiceInitializerContext context)
    {
        _skipTutorial = context.CommandLine.Data.SkipTutorial;
        // Restores mapper progress saved by an earlier session so that `IsStepDone` reports it.
        DeserializeSteps(TutorialId.Mapper, _userSettingsProvider.UserSettings.FirstTimeMapperTutorialSteps);
    }

    internal Task ResetInternalAsync()
    {
        _stepsDone.Clear();

        // The settings update and the reset telemetry run concurrently; the returned task
        // completes when both have finished.
        return Task.WhenAll(_userSettingsProvider.UpdateAsync(s =>
        {
            s.FirstTimeTutorial = 0;
            s.FirstTimeMapperTutorialSteps = null;
            s.FirstTimeExtractorsTutorial = 0;
        }), SendResetTelemetryAsync());
    }

    private bool ShowTutorial()
    {
        var window = WindowFactory.CreateTutorialWindow();

        window.Loaded += (_, _) => Loaded?.Invoke(this, EventArgs.Empty);
        window.ContentRendered += (s, _) =>
        {
            if (s is not Window window)
            {
                return;
            }

            window.Activate();
            // Setting and then clearing `Topmost` lifts the window above other windows without
            // leaving it pinned on top.
            window.Topmost = true;
            window.Topmost = false;
            window.Focus();
        };
        // Blocks until the tutorial window closes.
        var result = window.ShowDialog();

        // Saves whichever step the view model reached when the window closed; this is
        // fire-and-forget, so save errors do not reach this method.
        SaveTutorialAsync(window.ViewModel.Step).DoNotAwait();

        return result ?? false;
    }

    public async Task SaveTutorialAsync(TutorialStep step, TutorialStep[] steps = null)
    {
        // A skipped tutorial writes nothing, so `ExplainApp` stays true and the tutorial can
        // appear again on the next `Run`.
        if (step == TutorialStep.Skip)
        {
            return;
        }

        if (steps != null)
        {
            Array.ForEach(steps, SetStepDone);
        }

        var utcNow = DateTime.UtcNow.ToFileTime();
        // Which tutorial a step belongs to depends on the numeric order of `TutorialStep`. Each
        // tutorial occupies a contiguous range, ending at `ExplainA6Advanced`,
        // `ExplainExtractorStudio` and `ExplainExtractorsDone`.
        if (step <= TutorialStep.ExplainA6Advanced)
        {
            _userSettingsProvider.UserSettings.FirstTimeTutorial = utcNow;
            // Progress is the step's offset from `ExplainPlugin` plus one; a step two values after
            // `ExplainPlugin` reports 3.
            await SendTelemetryAsync(TutorialId.First, step, step - TutorialStep.ExplainPlugin + 1, (int)TutorialStep.ExplainA6Advanced + 1);
        }
        else if (step <= TutorialStep.ExplainExtractorStudio)
        {
            _userSettingsProvider.UserSettings.FirstTimeMapperTutorialSteps = SerializeSteps(TutorialId.Mapper);
            // Progress is the step's one-based position in the `steps` array, and the total is the
            // array length.
            await SendTelemetryAsync(TutorialId.Mapper, step, steps.IndexOf(s => s == step) + 1, steps.Length);
        }
        else if (step <= TutorialStep.ExplainExtractorsDone)
        {
            _userSettingsProvider.UserSettings.FirstTimeExtractorsTutorial = utcNow;
            await SendTelemetryAsync(TutorialId.Extractors, step, steps.IndexOf(s => s == step) + 1, steps.Length);
        }
        else
        {
            throw new ArgumentOutOfRangeException(nameof(step));
        }

        // The branches above only change the in-memory settings object; this call persists them.
        await _userSettingsProvider.SaveAsync();
    }

    public bool IsStepDone(TutorialStep step) => _stepsDone.Contains(step);

    public void SetStepDone(TutorialStep step)
    {
        if (!IsStepDone(step))
        {
            _stepsDone.Add(step);
        }
    }

    private void DeserializeSteps(TutorialId id, string value)
    {
        // Nothing is restored when no mapper steps were ever saved, or after a reset.
        if (value.IsNullOrEmpty())
        {
            return;
        }

        const string separator = ",";
        var prefix = id.ToString();
        foreach (var name in value.Split(new[] { separator }, StringSplitOptions.None))
        {
            // Saved names have the tutorial prefix removed, so it is put back before parsing; a
            // name that does not parse to a `TutorialStep` is ignored.
            if (Enum.TryParse(prefix + name, out TutorialStep step))
            {
                SetStepDone(step);
            }
        }
    }

    private string SerializeSteps(TutorialId id)
    {
        const string separator = ",";
        var prefix = id.ToString();

        // Keeps only the steps whose enum name starts with the tutorial's name and stores each
        // name without that prefix; this is the format that `DeserializeSteps` reads.
        var serialized = _stepsDone.Where(s => s.ToString().StartsWith(prefix)).Select(s => GetShortName(prefix, s.ToString()));

        return string.Join(separator, serialized);
    }

    private string GetShortName(string prefix, string name)
    {
        // A name without the prefix, or null, is returned unchanged.
        return name?.StartsWith(prefix) == true
            ? name.Substring(prefix.Length)
            : name;
    }

    private Task SendTelemetryAsync(TutorialId id, TutorialStep sid, int current, int total)
    {
        // The `Progress` value is sent as text in the form "current/total", for example "3/7".
        var telemetry = new
        {
            Tutorial = id.ToString(),
            Progress = $"{current}/{total}",
            Step = sid.ToString()
        };

        return _telemetryService.SendTelemetryAsync(telemetry, "Tutorial.Progress");
    }

    private Task SendResetTelemetryAsync()
    {
        return _telemetryService.SendTelemetryAsync<object>(default, "Tutorial.Reset");
    }
}
