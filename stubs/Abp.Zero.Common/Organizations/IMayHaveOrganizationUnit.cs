// Stand-in for the module-zero library of the application framework (not served here): an entity
// that may belong to one organization unit.
namespace Abp.Organizations
{
    public interface IMayHaveOrganizationUnit
    {
        long? OrganizationUnitId { get; set; }
    }
}
