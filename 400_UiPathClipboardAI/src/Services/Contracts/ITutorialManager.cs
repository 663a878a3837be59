/*
 * Tutorial state that extends IServiceInitializer, with a Loaded event, read-only flags, step
 * completion checks and updates, reset, run and async saving.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Enums;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ITutorialManager : IServiceInitializer
    {
        event EventHandler Loaded;

        bool Enabled { get; }

        bool ExplainApp { get; }

        bool ExplainExtractors { get; }

        bool Reset();

        void Run();

        /// <summary>
        /// steps is optional and is null when omitted.
        /// </summary>
        Task SaveTutorialAsync(TutorialStep step, TutorialStep[] steps = null);

        bool IsStepDone(TutorialStep step);

        void SetStepDone(TutorialStep step);
    }
}
