/*
 * Lets the user set an activity's target image by grabbing a screen region, loading a file or
 * indicating an element, and lets them save or preview that image. The image is kept as Base64
 * text in the TargetImageBase64 property of an ImageTarget, which sits in the activity's Image
 * property and is created when missing. GrabImage and IndicateScope set _changeTarget before
 * starting a screen selection. ModifyActivity reads that flag to decide whether to store a
 * clipping region and whether to keep the old image.
 */
using System;
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using UiPath.Core;

// ReSharper disable once CheckNamespace
using UiPath.Core.Activities.Design.Helpers;

namespace UiPath.Core.Activities.Design
{
    public partial class ImageControl
    {
        /// <summary>
        /// True when IndicateScope started the selection to change the target element, and false
        /// when GrabImage started it.
        /// </summary>
        private bool _changeTarget;
        public ImageControl()
        {
            InitializeComponent();
            // Anchors the options menu to its button, so the click handler opens it in that place.
            OptionsMenuButton.ContextMenu.PlacementTarget = OptionsMenuButton;
        }

        private void OpenOptions_Click(object sender, RoutedEventArgs e)
        {
            OptionsMenuButton.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// The flag is cleared first, so ModifyActivity treats the result as a new image; failures
        /// are logged and shown.
        /// </summary>
        private void GrabImage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                _changeTarget = false;
                SelectFromScreen(SelectionType.SelectRegion, true);
            }
            catch (Exception ex)
            {
                AppLog.Instance.Info(ex.Message);
                NativeMessageBox.ShowError(ex.Message);
            }
        }

        private void LoadImage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var ofd = new OpenFileDialog()
            {
                Title = "Select Image",
                Filter = Properties.Resources.ImageFilter
            };

            // A cancelled dialog or an empty file name leaves the activity untouched.
            if (ofd.ShowDialog() != true || string.IsNullOrEmpty(ofd.FileName))
            {
                return;
            }
            try
            {
                // Creates the ImageTarget on first use so the nested writes below have an object
                // to write into.
                if (ModelItem.Properties["Image"].ComputedValue == null)
                {
                    ModelItem.Properties["Image"].SetValue(new ImageTarget());
                }

                // The loaded image is disposed once its Base64 text is stored; only the text stays
                // on the activity.
                using (var img = new UiPath.Core.Image())
                {
                    img.LoadFile(ofd.FileName);
                    ModelItem.Properties["Image"].Value.Properties["TargetImageBase64"].SetValue(img.Base64);
                }

                ModelItem.Properties["Image"].Value.Properties["Image"].SetValue(null);
            }
            catch
            {
                // Any failure, from reading the file to writing properties, ends with this one
                // generic message.
                NativeMessageBox.ShowError("Could not load image from file.");
            }
        }

        private void SaveImage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var sfd = new SaveFileDialog()
            {
                Title = "Save Image",
                Filter = Properties.Resources.ImageFilter,
                FileName = "Untitled.png"
            };

            if (sfd.ShowDialog() == true && !string.IsNullOrEmpty(sfd.FileName))
            {
                try
                {
                    // Rebuilds an image from the stored Base64 and writes it to the chosen path.
                    new UiPath.Core.Image(ModelItem.Properties["Image"].Value.Properties["TargetImageBase64"].ComputedValue as string).SaveFile(sfd.FileName);
                }
                catch (Exception ex)
                {
                    NativeMessageBox.ShowError(ex.Message);
                }
            }
        }

        private void SaveImage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when an ImageTarget exists and its Base64 is not empty or whitespace;
            // each check runs only after the earlier ones prove non-null.
            e.CanExecute = ModelItem != null
                && ModelItem.Properties["Image"].ComputedValue != null
                && ModelItem.Properties["Image"].Value.Properties["TargetImageBase64"] != null
                && !string.IsNullOrWhiteSpace(ModelItem.Properties["Image"].Value.Properties["TargetImageBase64"].ComputedValue as string);
        }

        private void IndicateScope_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Marks a target change, so ModifyActivity keeps the current image when none is
                // passed; exceptions are discarded without a message.
                _changeTarget = true;
                SelectFromScreen(SelectionType.SelectElement, false);
            }
            catch
            {

            }
        }

        public override bool ModifyActivity(UiElement node, UiPath.Core.Image image = null)
        {
            if (!base.ModifyActivity(node, image))
                return false;

            if (_changeTarget && node.ClippingRegion != null)
            {
                //repopulate form with data
                TargetModelItem.Properties["ClippingRegion"].SetValue(node.ClippingRegion);
            }

            if (ModelItem.Properties["Image"].ComputedValue == null)
            {
                ModelItem.Properties["Image"].SetValue(new ImageTarget());
            }

            // Example: a GrabImage selection that passes an image stores its Base64, and one that
            // passes no image clears it, while an IndicateScope selection with no image keeps it.
            if (image != null)
            {
                ModelItem.Properties["Image"].Value.Properties["TargetImageBase64"].SetValue(image.Base64);
                ModelItem.Properties["Image"].Value.Properties["Image"].SetValue(null);
            }
            else if (!_changeTarget)
            {
                //Only clear the image if we don't have a new one and we are not in the process of changing the target
                ModelItem.Properties["Image"].Value.Properties["TargetImageBase64"].SetValue(null);
            }

            //because an element type anchor doesn't support anchoring, the activity will not support setting one and this cannot use the anchor
            //reset the anchor here so that the property grid is red
            if (TargetHelper.IsAnchorAction(ModelItem))
            {
                TargetModelItem.Properties["Selector"].SetValue(null);
            }

            return false;
        }

        protected override void DisplayImage()
        {
            if (ModelItem.Properties["Image"].ComputedValue == null)
            {
                return;
            }

            var ip = new ImagePopup();
            // The popup's owner is the root visual of this control's presentation source, cast to
            // Window.
            ip.Owner = (System.Windows.Window)PresentationSource.FromVisual(this).RootVisual;

            if (ModelItem.Properties["Image"].Value.Properties["TargetImageBase64"].ComputedValue != null)
            {
                ip.InformativeScreenshotBase64 = ModelItem.Properties["Image"].Value.Properties["TargetImageBase64"].ComputedValue.ToString();
            }

            // HasClippingRegion is true only when the target has a ClippingRegion property holding
            // a Region.
            if (TargetModelItem.Properties["ClippingRegion"] != null)
            {
                ip.ClipRegion = TargetModelItem.Properties["ClippingRegion"].ComputedValue as UiPath.Core.Region;
                ip.HasClippingRegion = ip.ClipRegion != null;
            }

            ip.Show();
        }
    }
}
