/*
 * One radio option: optional radio and label nodes, label text, selected state, and optional radio
 * and label driver areas that GetRadioArea merges.
 */
using System.Drawing;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models;

internal class RadioItemInfo : IRadioItemInfo, IRadioItemInfoBounds
{
    public IUiNodeX? RadioNode { get; set; }

    public bool IsSelected { get; set; }

    public IUiNodeX? LabelNode { get; set; }

    public string? LabelText { get; set; }

    public Rectangle? RadioDriverArea { get; set; }

    public Rectangle? LabelDriverArea { get; set; }
}
