/*
 * Wires whatever engine activity is dropped into the OCREngine slot to this designer's activity.
 * The constructor limits the slot to one result type. On load, a listener watches the OCREngine
 * model item. When its Handler changes, the listener binds the handler's Image argument to the
 * expression Image and switches ExtractWords on where the handler has that property.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Toolbox;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.VisualBasic.Activities;
using UiPath.Core;
using UiPath.Core.Activities;
using UiPath.Core.Activities.Design;
using UiPath.Core.Activities.Design.Helpers;
using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities.Design
{
    public partial class FindOCRTextDesigner
    {
        public FindOCRTextDesigner()
        {
            InitializeComponent();
            // Only activities whose type is this exact generic Activity returning
            // rectangle-to-text pairs are accepted by the container.
            OCREngineHandlerContainer.AllowedItemType = typeof(Activity<IEnumerable<KeyValuePair<System.Drawing.Rectangle, string>>>);
            this.Loaded += FindOCRTextDesigner_Loaded;
        }
        private void FindOCRTextDesigner_Loaded(object sender, RoutedEventArgs e)
        {
            this.ModelItem.Properties["OCREngine"].Value.PropertyChanged += OCREngineChanged;
        }

        private void OCREngineChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Clearing the slot leaves a null ComputedValue, so nothing is written. Any
                // exception is swallowed by the empty catch.
                if (e.PropertyName == "Handler" && this.ModelItem.Properties["OCREngine"].Value.Properties["Handler"].ComputedValue != null)
                {
                    ModelItem target = this.ModelItem.Properties["OCREngine"].Value.Properties["Handler"].Value;
                    target.Properties["Image"].SetValue(new InArgument<System.Drawing.Image>(new VisualBasicValue<System.Drawing.Image>("Image")));

                    if (target.Properties.Find("ExtractWords") != null)
                    {
                        target.Properties["ExtractWords"].SetValue(true);
                    }
                }
            }
            catch { }
        }
    }
}
