/*
 * Combines and converts the four quarter-turn Rotation values through their counter-clockwise
 * angles in degrees.
 */
using System;
using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.TorvaVio.Data.Utils
{
    internal static class RotationExtensions
    {
        /// <summary>
        /// Subtracts the rotateWith angle from the current one and wraps negatives by adding 360.
        /// For example CCW90 with CCW180 gives 90 - 180 = -90, then 270, so CCW270. Both inputs
        /// pass through GetRotationAngle, so the difference is always a multiple of 90 from 0 to
        /// 270 and the throwing arm is not reached.
        /// </summary>
        public static Rotation RotateAngle(this Rotation currentRotation, Rotation rotateWith)
        {
            int rotationAngle = GetRotationAngle(rotateWith);
            int angle = GetRotationAngle(currentRotation) - rotationAngle;
            if (angle < 0)
            {
                angle += 360;
            }
            return angle switch
            {
                0 => Rotation.None,
                90 => Rotation.CCW90,
                180 => Rotation.CCW180,
                270 => Rotation.CCW270,
                _ => throw new NotImplementedException(),
            };
        }

        /// <summary>
        /// Any value other than the four listed throws, naming the rotation.
        /// </summary>
        public static int GetRotationAngle(this Rotation rotation)
        {
            return rotation switch
            {
                Rotation.None => 0,
                Rotation.CCW90 => 90,
                Rotation.CCW180 => 180,
                Rotation.CCW270 => 270,
                _ => throw new NotImplementedException("Unsupported rotation " + rotation),
            };
        }
    }
}
