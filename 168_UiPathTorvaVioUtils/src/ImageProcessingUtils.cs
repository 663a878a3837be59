using System;
using System.Drawing;
using System.Linq;

namespace UiPath.TorvaVio.Utils
{
    /// <summary>
    /// This class implements reorienting images based on the Orientation EXIF property
    /// </summary>
    internal static class ImageProcessingUtils
    {
        /// <summary>
        /// 274 is the EXIF Orientation tag; its value is a 16-bit number from 1 to 8.
        /// </summary>
        const int RotationPropertyId = 274;

        /// <summary>
        /// Corrects the orientation and flips an image based on it's EXIF data.  
        /// </summary>        
        /// <param name="img">The image to correct.</param>
        /// <returns>Returns true if image was successfully oriented, else false.</returns>
        public static bool CorrectOrientationAndFlip(this Image img)
        {
            // Check the image if it has the rotation property
            if (!img.PropertyIdList.Contains(RotationPropertyId))
            {
                return false;
            }

            // Get rotation property and compute the orientation
            int rotationProperty = BitConverter.ToUInt16(img.GetPropertyItem(RotationPropertyId).Value, 0);
            // Values 1 and anything outside 2..8 leave this unchanged, so the image is not touched
            // and false is returned.
            RotateFlipType rotationFlipType = RotateFlipType.RotateNoneFlipNone;

            // Check the rotate flip type needed to correct the image
            if (rotationProperty == 3 || rotationProperty == 4)
            {
                rotationFlipType = RotateFlipType.Rotate180FlipNone;
            }
            else if (rotationProperty == 5 || rotationProperty == 6)
            {
                rotationFlipType = RotateFlipType.Rotate90FlipNone;
            }
            else if (rotationProperty == 7 || rotationProperty == 8)
            {
                rotationFlipType = RotateFlipType.Rotate270FlipNone;
            }
            // Mirrored orientations add a horizontal flip on top of the rotation chosen above,
            // e.g. 5 becomes Rotate90FlipX.
            switch (rotationProperty)
            {
                case 2:
                case 4:
                case 5:
                case 7:
                    rotationFlipType |= RotateFlipType.RotateNoneFlipX;
                    break;
            }

            // The tag is removed only after a real change, so an image with orientation 1 keeps
            // its tag and returns false.
            if (rotationFlipType != RotateFlipType.RotateNoneFlipNone)
            {
                // Correct image orientation and flip, return true on success
                img.RotateFlip(rotationFlipType);

                // Remove the orientation property
                img.RemovePropertyItem(RotationPropertyId);

                return true;
            }

            return false;
        }
    }
}
