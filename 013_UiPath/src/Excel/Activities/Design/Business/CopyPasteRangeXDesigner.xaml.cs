/*
 * Keeps one header-options combo box in step with two boolean activity properties, ExcludeHeaders
 * and ExcludeHeaderFromSourceTable. When the designer's model item changes, the designer
 * subscribes to that item's PropertyChanged and refreshes the combo. A later edit to either
 * property refreshes it again through Update. Picking a combo entry writes both properties, with a
 * flag keeping those writes from feeding back into Update. The four combo indexes stand for the
 * four true/false combinations of the two properties.
 */
using System.Activities.Presentation.Model;
using System.ComponentModel;
using UiPath.Excel.Activities.Design.Common;

namespace UiPath.Excel.Activities.Design.Business;

public partial class CopyPasteRangeXDesigner
{
    /// <summary>
    /// The item whose PropertyChanged handler was last attached, kept so the handler can be
    /// detached once a different item replaces it.
    /// </summary>
    private ModelItem _oldModelItem;
    /// <summary>
    /// True only while the selection handler is writing the two properties, so those writes don't
    /// trigger Update.
    /// </summary>
    private bool _ignorePropertyChangedEvent = false;
    public CopyPasteRangeXDesigner()
    {
        InitializeComponent();
        Unloaded += CopyPasteRangeXDesigner_Unloaded;
        LocalizedComboBox.SetDescriptions<UiPath.Excel.CopyPasteRangeOptions>(CopyOptionsComboBox);
    }

    protected override void OnModelItemChanged(object newItem)
    {
        base.OnModelItemChanged(newItem);
        if (ModelItem != null)
        {
            ModelItem.PropertyChanged += ModelItem_PropertyChanged;
            Update();
        }

        // Detach from the replaced item so its later edits no longer drive this combo.
        if (_oldModelItem != null && _oldModelItem != ModelItem)
        {
            _oldModelItem.PropertyChanged -= ModelItem_PropertyChanged;
        }
        _oldModelItem = ModelItem;
    }

    /// <summary>
    /// Stops listening to the current item when the designer is unloaded.
    /// </summary>
    private void CopyPasteRangeXDesigner_Unloaded(object sender, System.Windows.RoutedEventArgs e)
    {
        ModelItem.PropertyChanged -= ModelItem_PropertyChanged;
    }

    private void ModelItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (_ignorePropertyChangedEvent) return;
        if(e.PropertyName == "ExcludeHeaders" || e.PropertyName == "ExcludeHeaderFromSourceTable")
        {
            Update();
        }
    }

    private void Update()
    {
        if (ModelItem != null)
        {
           // Both properties must compute to bool for these casts. Example: ExcludeHeaders true
           // and ExcludeHeaderFromSourceTable false selects index 1, and both false selects index
           // 3.
           bool exclude1 = (bool)(ModelItem.Properties["ExcludeHeaders"].ComputedValue);
           bool excludet2 = (bool)(ModelItem.Properties["ExcludeHeaderFromSourceTable"].ComputedValue);
            if (exclude1 && excludet2)
            {
                HeaderOptionsComboBox.SelectedIndex = 0;
            }
            else if (exclude1)
            {
                HeaderOptionsComboBox.SelectedIndex = 1;
            }
            else if (excludet2)
            {
                HeaderOptionsComboBox.SelectedIndex = 2;
            }
            else
            {
                HeaderOptionsComboBox.SelectedIndex = 3;
            }
        }
        else
        {
            // With no model item, the combo shows no selection.
            HeaderOptionsComboBox.SelectedIndex = -1;
        }
    }

    /// <summary>
    /// Applies the reverse of Update's mapping. Index -1 (no selection) falls to default and leaves
    /// both properties unchanged.
    /// </summary>
    private void HeaderOptionsComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (ModelItem == null) return;
        try
        {
            // Each SetValue raises PropertyChanged. Without the flag, Update would run after the
            // first write, while one property is new and the other still old, and would move the
            // selection to a mixed index. The finally block clears the flag even if a write
            // throws.
            _ignorePropertyChangedEvent = true;
            switch (HeaderOptionsComboBox.SelectedIndex)
            {
                case 0:
                    ModelItem.Properties["ExcludeHeaders"].SetValue(true);
                    ModelItem.Properties["ExcludeHeaderFromSourceTable"].SetValue(true);
                    break;
                case 1:
                    ModelItem.Properties["ExcludeHeaders"].SetValue(true);
                    ModelItem.Properties["ExcludeHeaderFromSourceTable"].SetValue(false);
                    break;
                case 2:
                    ModelItem.Properties["ExcludeHeaders"].SetValue(false);
                    ModelItem.Properties["ExcludeHeaderFromSourceTable"].SetValue(true);
                    break;
                case 3:
                    ModelItem.Properties["ExcludeHeaders"].SetValue(false);
                    ModelItem.Properties["ExcludeHeaderFromSourceTable"].SetValue(false);
                    break;
                default:
                    break;
            }
        }
        finally
        {
            _ignorePropertyChangedEvent = false;
        }
    }
}
