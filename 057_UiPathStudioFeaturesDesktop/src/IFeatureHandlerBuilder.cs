using System;
using UiPath.Studio.Contracts.Features;
using UiPath.Studio.Features.Desktop;

namespace UiPath.Studio.Contracts.Desktop.Features;

/// <summary>What the user is told when a feature is not available: the message box's title and text.</summary>
public class NotAvailableNotificationSettings
{
    /// <param name="actionLabel">The label of the notification's action (null: none).</param>
    /// <param name="action">What the action does (null: none).</param>
    public NotAvailableNotificationSettings(string actionLabel, Action action)
    {
        ActionLabel = actionLabel;
        Action = action;
    }

    public string Title { get; set; }

    public string Message { get; set; }

    public string ActionLabel { get; }

    public Action Action { get; }
}

/// <summary>Builds the handler of a feature's availability (the host's).</summary>
public interface IFeatureHandlerBuilder
{
    IFeatureHandlerBuilderStep Create(FeatureId featureId);
}

/// <summary>One step of building a feature handler.</summary>
public interface IFeatureHandlerBuilderStep
{
    /// <summary>What to tell the user (for the checked context) when the feature is not available.</summary>
    IFeatureHandlerBuilderStep WithCheckNotification(Func<object, NotAvailableNotificationSettings> notification);

    /// <summary>Called with the feature's new availability each time it changes.</summary>
    IFeatureHandlerBuilderStep WithValueChangedCallback(Action<bool> callback);

    IFeatureValueHandler Build();
}
