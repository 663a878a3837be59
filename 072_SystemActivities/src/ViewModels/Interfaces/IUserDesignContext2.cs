/*
 * Adds a host name to the user design context.
 */
namespace System.Activities.ViewModels.Interfaces;

public interface IUserDesignContext2 : IUserDesignContext
{
    string HostName { get; }
}
