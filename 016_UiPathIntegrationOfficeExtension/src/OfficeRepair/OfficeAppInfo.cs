/*
 * Holds one Office application's type, version, bitness and install path, and maps the version to
 * a type library version string.
 */
using System;
using UiPath.Integration.OfficeExtensions.Utils;

namespace UiPath.Integration.OfficeExtensions.OfficeRepair
{
    internal class OfficeAppInfo
    {
        public OfficeVersion Version { get; set; }
        public OfficeBitness Bitness { get; set; }
        public string InstallPath { get; set; }

        /// <summary>
        /// Computed on each read from Version, for example Office2010 gives "1.7" and
        /// Office2016_2019_365 gives "1.9"; any version without a case here throws
        /// NotSupportedException.
        /// </summary>
        public string TypeLibVersion
        {
            get
            {
                switch (Version)
                {
                    case OfficeVersion.Office2003:
                        return "1.5";
                    case OfficeVersion.Office2007:
                        return "1.6";
                    case OfficeVersion.Office2010:
                        return "1.7";
                    case OfficeVersion.Office2013:
                        return "1.8";
                    case OfficeVersion.Office2016_2019_365:
                        return "1.9";
                    default:
                        throw new NotSupportedException("Office version not supported");
                }
            }
        }

        /// <summary>
        /// Fixed at construction, while Version, Bitness and InstallPath stay settable so the
        /// window can overwrite them from its form.
        /// </summary>
        public OfficeAppType AppType { get; }

        public OfficeAppInfo(OfficeAppType appType)
        {
            AppType = appType;
        }
    }
}
