/*
 * Fills the attribute combo box and writes the chosen attribute back to the activity. When the
 * box's target updates, it reads the live element's attributes through the activity's literal
 * Selector and offers only those found in s_attributes. It falls back to the full s_attributes
 * list when none can be read.
 */
using System;
using UiPath.Core;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace UiPath.Core.Activities.Design
{
    public partial class SetHTMLAttributeDesigner
    {
        /// <summary>
        /// The only attribute names the combo box ever offers.
        /// </summary>
        static string[] s_attributes = { "innerhtml", "outerhtml" };

        public SetHTMLAttributeDesigner()
            : base()
        {
            InitializeComponent();
        }

        private void ComboBoxControl_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            string[] webAttributes = null;
            try
            {
                // Timeout 0 makes the element lookup a single immediate attempt. A Selector that
                // is not a literal string, or any lookup failure, throws into the empty catch and
                // leaves webAttributes null.
                webAttributes = new UiElement(UiPath.Core.SelectorStrategy.Full) {
                    Timeout = 0,
                    Selector = new Selector(((this.ModelItem.Properties["Selector"].ComputedValue as InArgument<string>).Expression as Literal<string>).Value) }
                .Attributes;
            }
            catch { }
            if (webAttributes != null && webAttributes.Count() > 0)
            {
                // This can produce an empty list when the element has attributes but neither
                // listed one. That leaves the box empty instead of falling back.
                List<string> list = webAttributes.Where(x => s_attributes.Contains(x)).ToList();
                ComboboxControl.SetCurrentValue(ComboboxControl.ItemsSourceProperty, list);
            }
            else
            {
                ComboboxControl.SetCurrentValue(ComboboxControl.ItemsSourceProperty, s_attributes.ToList());
            }
        }

        private void ComboboxControl_SelectionChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // A selected value is stored as a literal InArgument. No selection clears the
            // Attribute property.
            var x = (e.OriginalSource as System.Windows.Controls.ComboBox).SelectedValue;
            if (x != null)
            {
                this.ModelItem.Properties["Attribute"].SetValue(new InArgument<string>(x.ToString()));
            }
            else
            {
                this.ModelItem.Properties["Attribute"].SetValue(null);
            }
        }
    }
}
