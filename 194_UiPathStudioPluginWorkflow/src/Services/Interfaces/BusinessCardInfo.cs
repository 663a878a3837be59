using System;
using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>
/// What the data manager shows of a business resource card: its resource category and the name
/// that a card gives (null: the card is not listed).
/// </summary>
public sealed class BusinessCardInfo
{
    private readonly Func<ModelItem, string> _getName;

    public BusinessCardInfo(string category, Func<ModelItem, string> getName)
    {
        Category = category;
        _getName = getName;
    }

    public string Category { get; }

    public string GetName(ModelItem card) => _getName(card);
}
