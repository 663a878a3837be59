/*
 * Reads a slide master's name from its theme part and the names of its slide layouts. A missing
 * master part, theme or name throws ArgumentException in the constructor, while a layout without a
 * name throws ArgumentNullException only when Layouts is enumerated, because the Select is
 * deferred.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DocumentFormat.OpenXml.Packaging;

using UiPath.Presentations.Properties;

namespace UiPath.Presentations.PresentationFile.OpenXml.Models
{
    internal class OpenXmlSlideMaster
    {
        public string Name { get; set; }

        /// <summary>
        /// Starts as an empty sequence, so a master without layout parts reports no layouts rather
        /// than null.
        /// </summary>
        public IEnumerable<OpenXmlLayout> Layouts { get; set; } = Enumerable.Empty<OpenXmlLayout>();

        public OpenXmlSlideMaster(SlideMasterPart masterPart)
        {
            var masterName = masterPart?.ThemePart?.Theme?.Name;
            if (masterName is null)
            {
                throw new ArgumentException(UiPath_Presentations.OpenXml_MalformedPresentation);
            }

            Name = masterName;
            
            var layoutParts = masterPart.SlideLayoutParts;
            if (layoutParts != null)
            {
                Layouts = layoutParts.Select(p => new OpenXmlLayout
                {
                    Name = p.SlideLayout?.CommonSlideData?.Name?.Value ?? throw new ArgumentNullException(UiPath_Presentations.OpenXml_MalformedPresentation)
                });
            }
        }
    }
}
