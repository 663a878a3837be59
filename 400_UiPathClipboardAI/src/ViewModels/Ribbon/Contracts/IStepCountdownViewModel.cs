/*
 * Countdown with a settable duration and read-only progress, driven by start, pause, resume and
 * stop, that raises Completed.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IStepCountdownViewModel
    {
        event EventHandler Completed;

        double Progress { get; }

        double Duration { get; set; }

        void Start();

        void Pause();

        void Resume();

        void Stop();
    }
}
