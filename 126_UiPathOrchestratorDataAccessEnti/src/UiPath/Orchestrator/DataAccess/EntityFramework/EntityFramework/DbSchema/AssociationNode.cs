/*
 * Links an entity node to a referenced entity node through a property on each side.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.DbSchema
{
    public class AssociationNode
    {
        public EntityNode Reference { get; set; }
        public string FromProperty { get; set; }
        public string ToProperty { get; set; }
    }
}
