using System.Collections.Generic;
using UiPath.Shared.Recorder.Enums;

namespace UiPath.Shared.Recorder.Design.Services.Contracts
{
    /// <summary>
    /// The elements of the current selection, each with its role.
    /// </summary>
    internal interface ISelectionContext
    {
        IReadOnlyList<ISelectionElement> Elements { get; }
    }

    /// <summary>
    /// One selected element and its role (target, anchor, container).
    /// </summary>
    internal interface ISelectionElement
    {
        ElementType Type { get; }

        IDescriptorElement Element { get; }
    }
}
