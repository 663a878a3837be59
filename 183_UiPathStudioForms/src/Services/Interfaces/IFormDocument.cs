/*
 * A persistable, validatable document exposing its form's repository entry and source id.
 */
using UiPath.Studio.Activities.Api.Forms;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Forms.Services.Interfaces;

public interface IFormDocument : IDocument, IPersistableItem, IValidable
{ 
    FormRepositoryEntry Form { get; }
    FormSourceId FormId { get; }
}
