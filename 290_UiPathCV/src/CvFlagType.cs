/*
 * Bit flags per rectangle; CheckboxIsChecked marks a detected checkbox as checked.
 */
using System;
namespace UiPath.CV
{
    [Flags]
    public enum CvFlagType
    {
        None = 0,
        CheckboxIsChecked = 0x00000001
    }
}
