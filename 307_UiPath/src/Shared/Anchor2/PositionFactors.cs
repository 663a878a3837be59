using System;

namespace UiPath.Shared.Anchor2
{
    /// <summary>
    /// Flags; Default is 15, which is Distance, Angle and both alignments together (1+2+4+8).
    /// </summary>
    [Flags]
    internal enum PositionFactors
    {
        None = 0,
        Distance = 1,
        Angle = 2,
        HorizontalAlignment = 4,
        VerticalAlignment = 8,
        Default = 15,
        // The directions in which a relation is looked for (element relation data).
        Up = 16,
        Right = 32,
        Down = 64,
        Left = 128,
    }
}
