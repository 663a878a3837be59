/*
 * Widget with a filter model, display settings and a widget type, plus GetValue and Reset methods.
 */
using System.Activities.DesignViewModels;

namespace System.Activities.ViewModels.Interfaces;

public interface IPersistenceWidget : IWidget
{
    public DesignFilterBase Model { get; }
    public bool AllowGroups { get; }
    public string CustomTitle { get; }
    public string CustomDescription { get; }
    public bool IsDynamic { get; }
    public Type WidgetType { get; }

    public object GetValue();
    public void Reset();
}
