/*
 * Describes one field to find: the target element, the anchor elements around it, and the offset
 * box placed from the target hit's centre to locate the value. Anchors are copied into an array
 * and may be empty.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.AnchorBased
{
    internal class FieldDescriptor
    {
        public Box Offset { get; }
        public DomElement Target { get; }
        public DomElement[] Anchors { get; }

        public FieldDescriptor(Box offset, DomElement target, IEnumerable<DomElement> anchors)
        {
            Check.NotNull(offset, nameof(offset));
            Check.NotNull(target, nameof(target));
            Check.NotNull(anchors, nameof(anchors));

            Offset = offset;
            Target = target;
            Anchors = anchors.ToArray();
        }
    }
}
