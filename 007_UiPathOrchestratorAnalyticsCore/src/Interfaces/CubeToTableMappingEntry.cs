/*
 * Names one table mapped to a cube, with an organization unit that defaults to 0. Two entries are
 * equal when their names match ordinally and their unit ids match, which lets Distinct drop
 * repeats.
 */
namespace UiPath.Orchestrator.Analytics.Core.Interfaces
{
    public class CubeToTableMappingEntry
    {
        public CubeToTableMappingEntry(string name, long organizationUnitId = 0)
        {
            Name = name;
            OrganizationUnitId = organizationUnitId;
        }

        public string Name { get; private set; }

        public long OrganizationUnitId { get; private set; }

        public override bool Equals(object obj)
        {
            var other = (CubeToTableMappingEntry)obj;
            return obj != null && string.Equals(Name, other.Name, System.StringComparison.Ordinal) && OrganizationUnitId == other.OrganizationUnitId;
        }

        public override int GetHashCode()
        {
            return string.Format("{0}-{1}", Name, OrganizationUnitId).GetHashCode();
        }
    }
}
