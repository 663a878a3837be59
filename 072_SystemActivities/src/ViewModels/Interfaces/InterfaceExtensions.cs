/*
 * Event arguments that carry a message, plus a helper that builds the exception thrown by
 * unimplemented default interface members.
 */
using System.Activities.DesignViewModels;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using UiPath.DataService.Core.Models;
using UiPath.Platform;

namespace System.Activities.ViewModels.Interfaces;

[ExcludeFromCodeCoverage]
public class LocalProcessEventArgs : EventArgs
{
    public LocalProcessEventArgs(string message)
    {
        Message = message;
    }

    public string Message { get; set; }
}

public static class InterfaceExtensions
{
    /// <summary>
    /// For example, the required feature "EntitiesBundleFactoryV1" produces a message that ends
    /// with HasFeature("EntitiesBundleFactoryV1").
    /// </summary>
    internal static NotImplementedException FeatureNotImplementedException(MethodBase method, string requiredFeature)
    {
        return new NotImplementedException(
            $"Before calling: {method}, resolve IWorkflowDesignApi from Services and call HasFeature(\"{requiredFeature}\")");
    }
}
