/*
 * Specializes the target control for window selection. After the base writes the selector, it
 * stores a screenshot of the picked window cropped to the node. For OpenApplication activities it
 * also fills FileName from the application id or path.
 */
using System.Activities;
using System.Windows;
using System.Windows.Controls;
using UiPath.Core;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Interaction logic for WindowControl.xaml
    /// </summary>
    public partial class WindowControl : BaseTargetControl
    {
        public WindowControl()
        {
            InitializeComponent();
            // Indicate picks whole windows.
            this.SelectionType = SelectionType.Window;
            // Places the options menu at its button when it opens.
            this.OptionsButton.ContextMenu.PlacementTarget = this.OptionsButton;
        }

        public override bool ModifyActivity(UiElement node, Image image = null)
        {
            if (!base.ModifyActivity(node, image))
            {
                return false;
            }

            // Screenshot of the top-level window, cropped to the node's intersection with it and
            // to the node's clipping region; a null screenshot is stored as it is.
            var topNode = node.TopParent(false);
            var screenshot = topNode.Screenshot();
            if (screenshot != null)
            {
                screenshot = screenshot.CropImage(node.IntersectNode(topNode), node.ClippingRegion);
            }

            InformativeImageHelper.SetImage(this.TargetModelItem, screenshot);

            if (this.ModelItem.GetCurrentValue() is UiPath.Core.Activities.OpenApplication)
            {
                string targetAppId = null;

                try
                {
                    // If reading appid fails, targetAppId stays null and the path branch below is
                    // used.
                    targetAppId = node.Get("appid", false).ToString();
                }
                catch { }

                var fileName = this.ModelItem.Properties.Find("FileName");
                if (targetAppId != null && targetAppId.Length > 0)
                {
                    fileName.SetValue(new InArgument<string>(targetAppId));
                }
                else
                {
                    // Without an app id, the file name joins the application path and the
                    // application name with Path.Combine.
                    var targetApp = System.IO.Path.Combine(node.Get("apppath", false).ToString(), node.Get("app", false).ToString());
                    fileName.SetValue(new InArgument<string>(targetApp));
                }
            }
            return true;
        }

        private void OptionsButton_Click(object sender, RoutedEventArgs e)
        {
            this.OptionsButton.ContextMenu.IsOpen = true;
        }
    }
}
