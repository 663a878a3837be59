/*
 * Exposes an IAppCommunicationChannel through a property.
 */
namespace System.Activities.ViewModels.Interfaces;

public interface ILazyAppCommunicationChannel
{
    IAppCommunicationChannel Channel { get; }
}
