/*
 * Counts down a step by measuring elapsed time with a stopwatch that a 10 ms dispatcher timer
 * samples, exposing the result as Progress from 0 toward 1. Pause stops both the stopwatch and the
 * timer, so Resume continues from the accumulated time, while Start restarts from zero. Completed
 * is raised once elapsed time reaches Duration seconds.
 */
using System;
using System.Diagnostics;
using System.Windows.Threading;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Utils;

internal class StepCountdownViewModel : BaseViewModel, IStepCountdownViewModel
{
    private readonly Stopwatch _stopwatch = new Stopwatch();
    private readonly DispatcherTimer _timer;
    private double _progress;

    public StepCountdownViewModel()
    {
        _timer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(10)
        };

        _timer.Tick += OnTimerTick;
    }

    public double Progress
    {
        get => _progress;
        private set => SetIfChanged(value, ref _progress);
    }

    public double Duration { get; set; }

    public event EventHandler Completed;

    public void Start()
    {
        Progress = 0;
        _stopwatch.Restart();
        _timer.Start();
    }

    public void Pause()
    {
        _stopwatch.Stop();
        _timer.Stop();
    }

    public void Resume()
    {
        _stopwatch.Start();
        _timer.Start();
    }

    public void Stop()
    {
        // The stopwatch is not reset here; Start restarts it.
        _timer.Stop();

        Progress = 0;
    }

    private void OnTimerTick(object sender, EventArgs e)
    {
        // 3.5s duration => 10ms interval => ~350 ticks (not guaranteed)

        var elapsed = _stopwatch.ElapsedMilliseconds;
        var target = Duration * 1000;
        if (elapsed < target)
        {
            // For example, Duration 3.5 and 1750 ms elapsed give a target of 3500 and a progress
            // of 0.5.
            Progress = (double)elapsed / target;
        }
        else
        {
            // The timer stops before Completed is raised, so later ticks do not raise Completed
            // again until Start or Resume.
            _timer.Stop();

            Completed?.Invoke(this, EventArgs.Empty);
        }
    }
}
