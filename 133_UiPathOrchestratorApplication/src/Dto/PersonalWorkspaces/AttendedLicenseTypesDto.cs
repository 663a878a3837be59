/*
 * Holds one flag per attended license type and turns the set flags into a list of RobotType
 * values.
 */
using System.Collections.Generic;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.PersonalWorkspaces
{
    public class AttendedLicenseTypesDto
    {
        public bool Attended { get; set; }
        public bool Studio { get; set; }
        public bool StudioX { get; set; }
        public bool StudioPro { get; set; }

        /// <summary>
        /// Order is fixed as Attended, Studio, StudioX, StudioPro; with Studio and StudioPro set
        /// the result is [Studio, StudioPro], and with no flags set it is empty.
        /// </summary>
        public IList<RobotType> ToList()
        {
            var licenseTypes = new List<RobotType>();

            if (Attended)
            {
                licenseTypes.Add(RobotType.Attended);
            }

            if (Studio)
            {
                licenseTypes.Add(RobotType.Studio);
            }

            if (StudioX)
            {
                licenseTypes.Add(RobotType.StudioX);
            }

            if (StudioPro)
            {
                licenseTypes.Add(RobotType.StudioPro);
            }

            return licenseTypes;
        }
    }
}
