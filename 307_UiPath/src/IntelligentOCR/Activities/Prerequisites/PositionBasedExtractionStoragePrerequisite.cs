/*
 * Ensures the relative .local\PositionData folder exists, creating it only when missing.
 */
using System.IO;

namespace UiPath.IntelligentOCR.Activities.Prerequisites
{
    internal class PositionBasedExtractionStoragePrerequisite : IPrerequisite
    {
        public void Initialize()
        {
            if (!Directory.Exists(".local\\PositionData"))
            {
                Directory.CreateDirectory(".local\\PositionData");
            }
        }
    }
}
