/*
 * Three enums: the Office applications handled, their bitness, and major Office versions. Each
 * bitness and version member carries a LocalizedDescription whose Resources key matches the member
 * name. OfficeVersion values are major version numbers, so casting 16 gives Office2016_2019_365,
 * while 9 and 13 have no member and cast to unnamed values.
 */
using UiPath.Integration.OfficeExtensions.Properties;
using UiPath.Integration.OfficeExtensions.Utils;

namespace UiPath.Integration.OfficeExtensions.OfficeRepair
{   
	public enum OfficeAppType
	{
		Excel,
        Outlook,
        Word,
        PowerPoint,
	}

    public enum OfficeBitness
    {
        [LocalizedDescription("x86", typeof(Resources))] x86,
        [LocalizedDescription("x64", typeof(Resources))] x64
    }

    /// <summary>
    /// Version numbers can be found at http://msdn.microsoft.com/en-us/library/office/cc513842.aspx
    /// </summary>
    internal enum OfficeVersion
    {
        [LocalizedDescription("Office97", typeof(Resources))] Office97 = 7,
        [LocalizedDescription("Office98", typeof(Resources))] Office98 = 8,
        [LocalizedDescription("OfficeXP", typeof(Resources))] OfficeXP = 10,
        [LocalizedDescription("Office2003", typeof(Resources))] Office2003 = 11,
        [LocalizedDescription("Office2007", typeof(Resources))] Office2007 = 12,
        [LocalizedDescription("Office2010", typeof(Resources))] Office2010 = 14,
        [LocalizedDescription("Office2013", typeof(Resources))] Office2013 = 15,
        [LocalizedDescription("Office2016_2019_365", typeof(Resources))] Office2016_2019_365 = 16
    }
}
