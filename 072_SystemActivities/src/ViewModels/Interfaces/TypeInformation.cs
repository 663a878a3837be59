using System.Activities.DesignViewModels;

namespace System.Activities.ViewModels.Interfaces;

/// <summary>
/// Contains information about a registered type.
/// </summary>
public class TypeInformation
{
    /// <summary>
    /// Gets or sets the registered type.
    /// </summary>
    public Type Type { get; set; }

    /// <summary>
    /// Gets or sets the friendly name of the registered type.
    /// </summary>
    public string FriendlyName { get; set; }

    /// <summary>
    /// Gets or sets the description of the registered type.
    /// </summary>
    public string Description { get; set; }
}
