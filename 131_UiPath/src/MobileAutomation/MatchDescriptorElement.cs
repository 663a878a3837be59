/*
 * Descriptor element for a match given only by its region; Contains is true when the checked
 * rectangle lies wholly inside that region.
 */
using System;
using System.Drawing;
using UiPath.Shared.Recorder;

namespace UiPath.MobileAutomation
{
    public class MatchDescriptorElement : IDescriptorElement
    {
        public MatchDescriptorElement(RectangleF region)
        {
            Region = region;
        }

        public RectangleF Region { get; }

        public bool Contains(RectangleF toCheck)
        {
            return Region.Contains(toCheck);
        }
    }
}
