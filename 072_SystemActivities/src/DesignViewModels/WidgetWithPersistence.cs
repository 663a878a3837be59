/*
 * Filter widget that edits a clone of its model, committing on GetValue and rolling back on Reset.
 */
using System.Activities.ViewModels.Interfaces;

namespace System.Activities.DesignViewModels;

public class WidgetWithPersistence : DefaultWidget, IPersistenceWidget
{
    private DesignFilterBase _model;
    private DesignFilterBase _originalModel;
    public bool AllowGroups { get; set; }
    public string CustomTitle { get; set; }
    public string CustomDescription { get; set; }
    public bool IsDynamic { get; set; }

    public Type WidgetType { get; set; }

    /// <summary>
    /// The caller's model becomes the rollback point and this class never edits it; all edits go to
    /// a clone.
    /// </summary>
    public WidgetWithPersistence(DesignFilterBase model)
    {
        _model = (DesignFilterBase)model.Clone();
        _originalModel = model;
        Type = "Filter";
    }

    DesignFilterBase IPersistenceWidget.Model => _model;

    public object GetValue()
    {
        // Snapshotting the working model first makes the value just read the new point that Reset
        // returns to.
        _originalModel = (DesignFilterBase)_model.Clone();
        return ((IPersistenceWidget)this).Model.GetValue();
    }

    public void Reset()
    {
        _model = (DesignFilterBase)_originalModel.Clone();
    }
}
