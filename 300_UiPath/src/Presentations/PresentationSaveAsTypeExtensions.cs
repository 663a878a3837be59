using System.Collections.Generic;
using Microsoft.Office.Interop.PowerPoint;

namespace UiPath.Presentations
{
    /// <summary>
    ///     Extension on <see cref="Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType" /> for services that require the
    ///     extension for the definitive file contents
    /// </summary>
    public static class PresentationSaveAsTypeExtensions
    {
        /// <summary>
        /// Covers only three save types; any other PresentationSaveAsType makes the lookup throw
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<PresentationSaveAsType, PpSaveAsFileType> PresentationSaveAsTypeToComType =
            new Dictionary<PresentationSaveAsType, PpSaveAsFileType>
            {
                {PresentationSaveAsType.XmlPresentation, PpSaveAsFileType.ppSaveAsOpenXMLPresentation},
                {
                    PresentationSaveAsType.MacroEnabledPresentation,
                    PpSaveAsFileType.ppSaveAsOpenXMLPresentationMacroEnabled
                },
                {PresentationSaveAsType.OldPresentation, PpSaveAsFileType.ppSaveAsPresentation}
            };

        /// <summary>
        /// Keys must match the COM-type map above so that both lookups accept the same values.
        /// </summary>
        private static readonly Dictionary<PresentationSaveAsType, string>
            PresentationSaveAsTypeToExtension =
                new Dictionary<PresentationSaveAsType, string>
                {
                    {
                        PresentationSaveAsType.XmlPresentation, "pptx"
                    },
                    {
                        PresentationSaveAsType.MacroEnabledPresentation, "pptm"
                    },
                    {
                        PresentationSaveAsType.OldPresentation, "ppt"
                    }
                };

        /// <summary>
        ///     Gets a <see cref="PpSaveAsFileType" /> that represents the <see cref="PresentationSaveAsType" />
        /// </summary>
        /// <param name="saveAsType">
        ///     The <see cref="PresentationSaveAsType" /> used for converting into <see cref="PpSaveAsFileType" />
        /// </param>
        /// <returns> The <see cref="PpSaveAsFileType" /> for the <see cref="PresentationSaveAsType" /> </returns>
        public static PpSaveAsFileType GetPpSaveAsFileType(this PresentationSaveAsType saveAsType)
        {
            // Throws KeyNotFoundException for a save type that is not in the map.
            return PresentationSaveAsTypeToComType[saveAsType];
        }

        /// <summary>
        ///     Gets a string representing the file format extension for each <see cref="PresentationSaveAsType" />. The
        ///     extension isn't dotted. We don't provide the dot as this is
        ///     already provided by <see cref="System.IO.Path.ChangeExtension(string, string)" /> method.
        /// </summary>
        /// <param name="saveAsType"> The <see cref="PresentationSaveAsType" /> used for string conversion </param>
        /// <returns> The <see cref="PresentationSaveAsTypeToExtension" /> for the <see cref="PresentationSaveAsType" /> </returns>
        public static string GetExtension(this PresentationSaveAsType saveAsType)
        {
            // Throws KeyNotFoundException for a save type that is not in the map.
            return PresentationSaveAsTypeToExtension[saveAsType];
        }
    }
}
