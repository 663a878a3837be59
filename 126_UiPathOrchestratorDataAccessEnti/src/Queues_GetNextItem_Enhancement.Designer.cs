namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Queues_GetNextItem_Enhancement : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Queues_GetNextItem_Enhancement));
        
        string IMigrationMetadata.Id
        {
            get { return "201612091447273_Queues_GetNextItem_Enhancement"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
