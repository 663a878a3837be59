using System.Collections.Generic;
using UiPath.Studio.Activities.Api.Forms;

namespace UiPath.Studio.Forms.Shared.Services.Interfaces;

/// <summary>
/// Where forms come from.
/// </summary>
public enum FormsSourceKind
{
    /// <summary>The forms of the project open in the studio.</summary>
    Studio,
}

/// <summary>
/// The forms known to the studio, with their paths and metadata.
/// </summary>
public interface IFormsRepository
{
    IEnumerable<FormRepositoryEntry> EnumerateForms(FormsSourceKind kind);
}
