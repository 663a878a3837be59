/*
 * Groups radio items under one label node, with the label's text and optional driver area.
 */
using System.Drawing;
using System.Linq;
using System.Collections.Generic;

using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models;

internal class RadioButtonGroupInfo
{
    public RadioButtonGroupInfo(
        IUiNodeX groupLabel,
        string groupLabelText,
        Rectangle? groupLabelDriverArea,
        IEnumerable<IRadioItemInfo> radioItemInfos)
    {
        this.GroupLabel = groupLabel;
        this.GroupLabelText = groupLabelText;
        this.GroupLabelDriverArea = groupLabelDriverArea;
        // ToList copies the items into a new list, so later changes to the source sequence don't
        // reach Items.
        this.Items = radioItemInfos.ToList();
    }

    public IUiNodeX GroupLabel { get; }
    public string GroupLabelText { get; }
    public Rectangle? GroupLabelDriverArea { get; }

    public IList<IRadioItemInfo> Items { get; }
    /// <summary>
    /// The first item marked selected, or null if none is; recomputed on each read.
    /// </summary>
    public IRadioItemInfo SelectedItem => this.Items.FirstOrDefault(x => x.IsSelected);

}
