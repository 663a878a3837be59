/*
 * Gives access to the host's expression management.
 */
namespace System.Activities.ViewModels.Interfaces;

internal interface IHostInteropServices
{
    IHostExpressionManagement ExpressionManagement { get; }
}
