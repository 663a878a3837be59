using System;
using System.Collections.Generic;

namespace UiPath.TorvaVio.WPF.Behaviors
{
    /// <summary>
    /// A row that can hide its children: raises OnExpandCollapse when the user toggles it.
    /// </summary>
    internal interface ICollapsible
    {
        string Id { get; }

        IReadOnlyList<ICollapsible> CollapsibleChildren { get; }

        event EventHandler<EventArgs> OnExpandCollapse;
    }
}
