/*
 * Settable flag for whether trigger testing is supported.
 */
namespace System.Activities.ViewModels.Interfaces;

public interface ITriggerDesignerMetadataService
{
    public bool SupportsTesting { get; set; }
}
