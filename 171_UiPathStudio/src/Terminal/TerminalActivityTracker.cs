namespace UiPath.Studio.Terminal;

/// <summary>
/// Escalated lists the ids moved to Attention in one sweep; Changed also covers moves to None.
/// </summary>
internal readonly struct SweepResult(bool changed, IReadOnlyList<string> escalated)
{
    public bool Changed { get; } = changed;
    public IReadOnlyList<string> Escalated { get; } = escalated;
}

/// <summary>
/// Turns terminal signals into an activity indicator.
///
/// Two sources: output cadence, and OSC 133 shell-integration semantics. The
/// integrated source is preferred because it is richer — it knows a command
/// STARTED, FINISHED, and how it exited, which output cadence cannot.
///
/// Cadence alone produces false "Attention" transients: a repaint of the pane
/// while nothing the user is waiting on has happened. Two rules address that:
///
/// • A blip (short, light output with no traffic around it) never signals.
///
/// • Output followed by a lull — output that STOPS after a real burst —
///   most likely means the command FINISHED. Once a terminal has reported
///   command boundaries, cadence is ignored unless a command is running,
///   since the tracker then knows whether one actually is.
///
/// Integrated terminals additionally show a command immediately: a command
/// started in a tab that is not viewed lights the tab as soon as it starts,
/// instead of waiting out the quiet period.
/// </summary>
internal sealed class TerminalActivityTracker
{
    /// <summary>Settle time shared by "finished" and "stopped, now waiting".</summary>
    private static readonly TimeSpan Dwell = TimeSpan.FromSeconds(10);
    /// <summary>
    /// A burst shorter than this AND lighter than <see cref="MinBurstBytes"/>
    /// is a blip (a prompt back, a key echo) and never escalates to "Attention".
    /// </summary>
    private static readonly TimeSpan MinBurstDuration = TimeSpan.FromSeconds(3);
    /// <summary>
    /// Together with MinBurstDuration: a burst escalates if it lasts 3s or longer OR reaches 2048
    /// bytes. 500 bytes over 1s is a blip.
    /// </summary>
    private const int MinBurstBytes = 2048;

    private sealed class State
    {
        public TerminalActivity Activity = TerminalActivity.None;
        public DateTimeOffset LastOutput;
        public DateTimeOffset BurstStart;
        public int BurstBytes;

        /// <summary>True once the shell reports command boundaries; cadence then defers to it.</summary>
        public bool Integrated;

        /// <summary>True between a command start and its end (integrated terminals).</summary>
        public bool CommandRunning;
        public DateTimeOffset CommandStarted;

        /// <summary>
        /// An escalation has been declined for this burst: count the
        /// burst as handled from here on.
        /// </summary>
        public bool EscalationRefused;
    }

    private readonly Func<DateTimeOffset> _now;
    private readonly Dictionary<string, State> _states = new(StringComparer.Ordinal);

    public TerminalActivityTracker(Func<DateTimeOffset> now)
    {
        _now = now;
    }

    /// <summary>
    /// True while the shell says it is RUNNING a command (OSC 133 start, no
    /// end yet). Distinct from <see cref="TerminalActivity.Working"/>: cadence
    /// raises that with no command behind it.
    /// </summary>
    public bool IsCommandRunning(string id) =>
        _states.TryGetValue(id, out var state) && state.CommandRunning;

    public bool AnyWorking => _states.Values.Any(s => s.Activity == TerminalActivity.Working);
    public bool AnyAttention => _states.Values.Any(s => s.Activity == TerminalActivity.Attention);

    public TerminalActivity ActivityOf(string id) =>
        _states.TryGetValue(id, out var state) ? state.Activity : TerminalActivity.None;

    /// <returns>true when the activity state changed to Working.</returns>
    public bool NoteOutput(string id, int byteCount)
    {
        if (!_states.TryGetValue(id, out var state))
        {
            // Any id is tracked on first signal; Remove is the only way an entry goes away.
            _states[id] = state = new State();
        }

        var now = _now();
        // LastOutput is updated even when the output is then ignored.
        state.LastOutput = now;

        // Once the shell reports command boundaries, redraw cadence is
        // ignored entirely: a TUI repaint with no command running is not
        // work.
        if (state.Integrated && !state.CommandRunning)
        {
            return false;
        }

        // A new burst begins only on entering Working, so bytes accumulate over a burst until it
        // is closed by Sweep, the prompt or a command event.
        var started = state.Activity != TerminalActivity.Working;
        if (started)
        {
            state.BurstStart = now;
            state.BurstBytes = 0;
        }

        state.Activity = TerminalActivity.Working;
        state.BurstBytes += byteCount;
        // Fresh output re-arms escalation, so a later burst can be offered to canEscalate again.
        state.EscalationRefused = false;
        return started;
    }

    /// <returns>true when the activity state changed.</returns>
    public bool NoteCommandStart(string id, bool viewed)
    {
        if (!_states.TryGetValue(id, out var state))
        {
            _states[id] = state = new State();
        }

        state.Integrated = true;
        state.CommandRunning = true;
        state.CommandStarted = _now();
        // The burst counters are reset at command start, so NoteCommandEnd measures only this
        // command's output.
        state.BurstStart = _now();
        state.BurstBytes = 0;
        state.LastOutput = _now();
        state.EscalationRefused = false;

        // A viewed tab records the running command but shows no indicator.
        if (viewed || state.Activity == TerminalActivity.Working)
        {
            return false;
        }

        state.Activity = TerminalActivity.Working;
        return true;
    }

    /// <returns>true when the activity state changed.</returns>
    public bool NoteCommandEnd(string id, int? exitCode, bool viewed)
    {
        if (!_states.TryGetValue(id, out var state))
        {
            _states[id] = state = new State();
        }

        state.Integrated = true;

        // A finished command counts only when it was running and either ran
        // long OR produced enough output. A quick command that printed
        // nothing ("cd ..", "pwd") would otherwise signal on every prompt.
        // A failing command always counts: "go look, it failed"
        // is the more useful signal.
        var wasRunning = state.CommandRunning;
        state.CommandRunning = false;
        // For example a command 5s long with 100 bytes is worth reporting, and so is one 1s long
        // with 4096 bytes. One 1s long with 100 bytes is not.
        var burstWorthReporting =
            _now() - state.CommandStarted >= MinBurstDuration ||
            state.BurstBytes >= MinBurstBytes;
        // A null exit code counts as unknown, not failure.
        var meaningful = exitCode is not null && exitCode != 0;
        // Viewed terminals always settle to None, even on failure. An end without a prior start
        // escalates only on a non-zero exit.
        var next = (!viewed && ((wasRunning && burstWorthReporting) || meaningful))
            ? TerminalActivity.Attention
            : TerminalActivity.None;

        if (state.Activity == next)
        {
            return false;
        }

        state.Activity = next;
        return true;
    }

    /// <summary>
    /// The shell is back at its prompt. Clears a live Working
    /// indicator only — a recorded Attention stays, so a command's result
    /// survives the prompt returning before the user has looked at the tab.
    /// </summary>
    /// <returns>true when the activity state changed.</returns>
    public bool NotePrompt(string id)
    {
        if (!_states.TryGetValue(id, out var state))
        {
            _states[id] = state = new State();
        }

        // The prompt is the command's authoritative end: from here on,
        // redraws are not work.
        state.CommandRunning = false;

        // Attention survives the prompt; only Working is cleared.
        if (state.Activity != TerminalActivity.Working)
        {
            return false;
        }

        state.Activity = TerminalActivity.None;
        return true;
    }

    /// <summary>
    /// Raises Attention from an external completion signal. No-op
    /// when already Attention (idempotent against back-to-back signals).
    /// </summary>
    /// <returns>true when the activity state changed.</returns>
    public bool NoteSignal(string id)
    {
        if (!_states.TryGetValue(id, out var state))
        {
            _states[id] = state = new State();
        }

        if (state.Activity == TerminalActivity.Attention)
        {
            return false;
        }

        state.Activity = TerminalActivity.Attention;
        return true;
    }

    /// <summary>
    /// Clears any indicator for this terminal ("acknowledged = clear").
    /// </summary>
    /// <returns>true when the activity state changed.</returns>
    public bool Clear(string id)
    {
        // A missing id is not created here, unlike the Note methods.
        if (!_states.TryGetValue(id, out var state) || state.Activity == TerminalActivity.None)
        {
            return false;
        }

        state.Activity = TerminalActivity.None;
        return true;
    }

    public void Remove(string id) => _states.Remove(id);

    /// <summary>
    /// Closes out bursts that have gone quiet, and escalates the ones that
    /// were real bursts to Attention.
    ///
    /// `canEscalate` is consulted once per burst: <c>false</c> marks the burst
    /// as handled (escalation is one-shot per burst) and lets it settle to
    /// None unless a command is still running.
    /// </summary>
    public SweepResult Sweep(Func<string, bool> canEscalate)
    {
        var now = _now();
        var changed = false;
        List<string>? escalated = null;
        foreach (var (id, state) in _states)
        {
            // Only Working terminals silent for at least Dwell (10s) are considered. For example,
            // output at t=0 is handled at a sweep at t>=10s.
            if (state.Activity != TerminalActivity.Working || now - state.LastOutput < Dwell)
            {
                continue;
            }

            // The duration is measured from burst start to the last output, not to now, so the
            // silent wait is not counted.
            if (state.LastOutput - state.BurstStart >= MinBurstDuration ||
                state.BurstBytes >= MinBurstBytes)
            {
                if (!state.EscalationRefused)
                {
                    // canEscalate is called at most once per burst; a refusal sets
                    // EscalationRefused until new output or a new command resets it.
                    if (canEscalate(id))
                    {
                        state.Activity = TerminalActivity.Attention;
                        (escalated ??= []).Add(id);
                        changed = true;
                        // After an escalation the terminal stays Attention and skips the downgrade
                        // below.
                        continue;
                    }

                    state.EscalationRefused = true;
                }
            }

            // A command actually RUNNING is never downgraded to None on
            // output-quiet: an app that paints a static screen stops
            // feeding output while the command still runs.
            // The command's end owns the indicator until it arrives.
            if (state.CommandRunning)
            {
                continue;
            }

            state.Activity = TerminalActivity.None;
            changed = true;
        }

        // An empty array is returned rather than null, so callers can always enumerate Escalated.
        return new SweepResult(changed, escalated ?? (IReadOnlyList<string>)Array.Empty<string>());
    }
}
