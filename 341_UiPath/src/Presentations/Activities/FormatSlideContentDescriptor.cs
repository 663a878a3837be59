/*
 * Holds the ordered formatting models that child activities add and their parent applies.
 */
using System.Collections.Generic;

namespace UiPath.Presentations.Activities
{
    public class FormatSlideContentDescriptor
    {
        public List<IFormatSlideModicationModel> Modifications { get; } = new List<IFormatSlideModicationModel>();
    }
}
