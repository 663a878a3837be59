/*
 * Provides autopilot hints keyed by string as a read-only dictionary.
 */
using System.Collections.Generic;

namespace System.Activities.ViewModels.Interfaces
{
    public interface IAutopilotProvider
    {
        IReadOnlyDictionary<string, AutopilotHint> GetHints();
    }
}
