/*
 * Stores informative screenshots as PNG files named by image hash and keeps only that hash in an
 * activity's InformativeScreenshot property. SetImage saves the image and writes the hash.
 * GetInformativeScreenshot reverses this, loading the file and returning its Base64 text. Both
 * resolve the folder through ImagesFolder, so they must run with the same current directory to
 * find each other's files.
 */
using System;
using System.Activities.Presentation.Model;
using System.IO;
using System.Text.RegularExpressions;
using UiPath.Core.Activities.Design.Properties;

namespace UiPath.Core.Activities.Design
{
    public static class InformativeImageHelper
    {
        /// <summary>
        /// Input that does not match the hash pattern comes back unchanged. A matching hash with no
        /// "&lt;hash&gt;.png" file in the images folder yields null.
        /// </summary>
        public static string GetInformativeScreenshot(string informativeScreenshot)
        {
            if(!IsImageHash(informativeScreenshot))
            {
                return informativeScreenshot;
            }
            
            string imageFile = Path.Combine(ImagesFolder(), informativeScreenshot + ".png");

            string image;
            if (File.Exists(imageFile))
            {
                using (var currentImage = new UiPath.Core.Image())
                {
                    currentImage.LoadFile(imageFile);
                    image = currentImage.Base64;  
                }
            }
            else
            {
                return null;
            }

            return image;
        }

        public static bool IsImageHash(string image)
        {
            // The pattern is not anchored, so any string holding 32 consecutive lowercase letters
            // or digits counts as a hash. A null argument makes Regex.IsMatch throw.
            return Regex.IsMatch(image, "[0-9a-z]{32}");
        }

        public static string ImagesFolder()
        {
            // Resolved on each call against the process's current directory, not the assembly
            // location.
            return Path.Combine(Directory.GetCurrentDirectory(), Properties.Resources.ImageFolder);
        }

        /// <summary>
        /// A null image clears the property. Any exception is logged by its message only, and the
        /// property keeps its old value if saving fails.
        /// </summary>
        public static void SetImage(ModelItem modelItem, Image image)
        {
            try
            {
                if(image == null)
                {
                    modelItem.Properties["InformativeScreenshot"].SetValue(null);
                    return;
                }
                image.SaveFileByHashName(Path.Combine(new string[] { ImagesFolder() }));
                modelItem.Properties["InformativeScreenshot"].SetValue(image.Hash);
            }
            catch (Exception x)
            {
                AppLog.Instance.Info(x.Message);
            }
        }
    }
}
