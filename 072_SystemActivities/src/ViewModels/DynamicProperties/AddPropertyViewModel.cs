/*
 * Abstract base for entries that add properties to an activity view model. Subclasses supply the
 * candidate attributes, apply attribute value updates by name, and build the DesignProperty to
 * add. Child entries default to an empty list unless overridden.
 */
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace System.Activities.ViewModels.DynamicProperties;

public abstract class AddPropertyViewModel
{
    protected AddPropertyViewModel(Guid id)
    {
        Id = id;
    }

    /// <summary>
    /// Services stays null when the id-only constructor is used, so subclasses built that way
    /// cannot rely on it.
    /// </summary>
    protected AddPropertyViewModel(Guid id, IDesignServices services) : this(id)
    {
        Services = services;
    }

    /// <summary>
    /// Id is assigned only through the constructors.
    /// </summary>
    public Guid Id { get; private set; }

    public DesignPropertiesBaseViewModel ActivityViewModel { get; set; }

    public string DisplayName { get; set; }

    public string Name { get; set; }

    public bool Enabled { get; set; }

    protected IDesignServices Services { get; private set; }

    public abstract ValueTask<IReadOnlyList<AddPropertyAttribute>> GetAddDesignPropertiesAsync();

    public virtual ValueTask<IReadOnlyList<AddPropertyViewModel>> GetAddDesignPropertiesChildrenAsync()
    {
        // A new empty list is returned on each call, so callers may modify it without affecting
        // other callers.
        return ValueTask.FromResult<IReadOnlyList<AddPropertyViewModel>>(new List<AddPropertyViewModel>());
    }

    public abstract ValueTask UpdateAddPropertyAttribute(string attributeName, object value);

    public abstract ValueTask<DesignProperty> GetPropertyForAddAsync();
}
