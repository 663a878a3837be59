using System.Collections.Generic;

namespace UiPath.Shared.Recorder.Design.ViewModels.Contracts
{
    /// <summary>
    /// The options of the element highlight's buttons.
    /// </summary>
    internal interface ICustomHighlightViewModel
    {
        IEnumerable<HighlightOption> HighlightOptions { get; }
    }
}
