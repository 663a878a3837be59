// Stand-in for the module-zero library of the application framework (not served here): an entity
// that belongs to one organization unit.
namespace Abp.Organizations
{
    public interface IMustHaveOrganizationUnit
    {
        long OrganizationUnitId { get; set; }
    }
}
