/*
 * Keeps the engine placed in the OCREngine slot in step with the activity's WordsInfo property. On
 * load, two listeners are attached. One is on the OCREngine model item and fires when a new
 * Handler is set: it binds the handler's Image argument to the expression Image and sets its
 * ExtractWords flag. The other is on the activity itself and recomputes that flag on the current
 * handler whenever WordsInfo changes. Both compute the flag the same way, so the result is the
 * same whether the engine or WordsInfo is set first.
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
    public partial class GetOCRTextDesigner
    {
        public GetOCRTextDesigner()
        {
            InitializeComponent();
            OCREngineHandlerContainer.AllowedItemType = typeof(Activity<IEnumerable<KeyValuePair<System.Drawing.Rectangle, string>>>);
            this.Loaded += GetOCRTextDesigner_Loaded;

        }

        private void GetOCRTextDesigner_Loaded(object sender, RoutedEventArgs e)
        {
            this.ModelItem.PropertyChanged += ModelItem_PropertyChanged;
            this.ModelItem.Properties["OCREngine"].Value.PropertyChanged += OCREngineChanged;
            
        }

        private void OCREngineChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try {
                if (e.PropertyName == "Handler" && this.ModelItem.Properties["OCREngine"].Value.Properties["Handler"].ComputedValue != null) {
                    ModelItem target = this.ModelItem.Properties["OCREngine"].Value.Properties["Handler"].Value;
                    target.Properties["Image"].SetValue(new InArgument<System.Drawing.Image>(new VisualBasicValue<System.Drawing.Image>("Image")));

                    if (target.Properties.Find("ExtractWords") != null)
                    {
                        // ExtractWords is true only when WordsInfo holds an argument and that
                        // argument has an Expression. With no WordsInfo argument, the flag is
                        // false.
                        var useWordsInfo = this.ModelItem.Properties["WordsInfo"].ComputedValue != null
                            && this.ModelItem.Properties["WordsInfo"].Value.Properties["Expression"].Value != null;
                        target.Properties["ExtractWords"].SetValue(useWordsInfo);
                    }
                }
            }
            catch { }
        }

        private void ModelItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            try {
                if (e.PropertyName != "WordsInfo") return;

                var target = this.ModelItem.Properties["OCREngine"].Value.Properties["Handler"].Value;
                // Nothing happens when the slot is empty or the handler has no ExtractWords
                // property. For example, editing WordsInfo before any engine is dropped changes
                // nothing.
                if(target != null && target.GetCurrentValue() != null && target.Properties.Find("ExtractWords") != null) {
                    var useWordsInfo = this.ModelItem.Properties["WordsInfo"].ComputedValue != null
                        && this.ModelItem.Properties["WordsInfo"].Value.Properties["Expression"].Value != null;
                    target.Properties["ExtractWords"].SetValue(useWordsInfo);
                }
            }
            catch { }
        }
    }
}
